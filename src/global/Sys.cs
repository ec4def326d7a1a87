/*
 * Gathers Windows version details once, when the static SysInfo instance is created. The
 * constructor reads architecture, release and build values from the registry, then maps
 * Environment.OSVersion to a numeric OS code and a display name. An exception stops the remaining
 * steps and is logged, leaving later fields at their defaults.
 */
using DoNotSpy11.Service;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;

namespace DoNotSpy11.@global {

  internal class Sys {

    public struct Inf {
      public string Architecture { get; set; }
      public int Os { get; set; }
      public string OsName { get; set; }
      public string ReleaseId { get; set; }
      public string DisplayVersion { get; set; }
      public int Build { get; set; }
    }

    [DllImport("wininet.dll")]
    private extern static bool InternetGetConnectedState(
      out int description,
      int reservedValue
    );

    /// <summary>
    /// Returns only the Win32 call's result and discards the connection flags written to the out
    /// parameter.
    /// </summary>
    public static bool IsInternetAvailable() {
      return InternetGetConnectedState(out int _, 0);
    }
    public static Sys SysInfo = new Sys();
    /// <summary>
    /// Info is a field, not a property, so the constructor can set the struct's properties in
    /// place.
    /// </summary>
    public Inf Info;

    public Sys() {
      Info = new Inf();
      try {
        // Registry.GetValue returns the "-1" default when the value is missing, so ToString then
        // yields "-1".
        Info.Architecture = Registry.GetValue(
          @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Environment",
          "PROCESSOR_ARCHITECTURE",
          "-1"
        ).ToString();
        Info.ReleaseId = Registry.GetValue(
          @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion",
          "ReleaseId",
          "-1"
        ).ToString();
        Info.DisplayVersion = Registry.GetValue(
          @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion",
          "DisplayVersion",
          "-1"
        ).ToString();
        // If the text is not a number, TryParse leaves buildNumber at 0, so Build becomes 0.
        int.TryParse(
          Registry.GetValue(
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion",
            "CurrentBuildNumber",
            "-1"
          ).ToString(),
          out int buildNumber
        );
        Info.Build = buildNumber;
        var produktName = new Dictionary<int, string>() {
          { 1, "XP"  },
          { 2, "Vista"  },
          { 3, "7"  },
          { 4, "8"  },
          { 5, "8.1"  },
          { 6, "10"  },
          { 7, "11"  }
        };

        int major = Environment.OSVersion.Version.Major;
        int minor = Environment.OSVersion.Version.Minor;

        if (major == 5 && (minor == 1 || minor == 2)) {
          Info.Os = 1; // XP
        } else if (major == 6 && minor == 0) {
          Info.Os = 2; // Vista
        } else if (major == 6 && minor == 1) {
          Info.Os = 3; // 7
        } else if (major == 6 && minor == 2) {
          Info.Os = 4; // 8
        } else if (major == 6 && minor == 3) {
          Info.Os = 5; // 8.1
        } else if (major == 10 && minor == 0) {
          // Builds from 22000 up give 7, so build 22621 maps to 7 ("11") and build 19045 maps to 6
          // ("10").
          Info.Os = Info.Build < 22000 ? Info.Os = 6 /* 10 */ : Info.Os = 7; /* 11 */
        } else {
          Info.Os = 0; // Unknown
        }
        // Code 0 has no key, so this lookup throws, and the catch below leaves OsName null.
        Info.OsName = produktName[Info.Os];
      } catch (Exception ex) {
        LogService.LogError(ex);
      }
    }
  }
}
