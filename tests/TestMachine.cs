using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DoNotSpy11.Repository;
using DoNotSpy11.Service;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DoNotSpy11.Tests
{
    /// <summary>
    /// Sets the test registry up as a Windows 11 machine (build 22631) with Edge Chromium and
    /// Office 16, and loads the shipped catalogue as Form1 does.
    /// </summary>
    internal static class TestMachine
    {
        public static RegistryTweakService LoadCatalogue()
        {
            const string currentVersion = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            Registry.SetValue(currentVersion, "CurrentBuildNumber", "22631");
            Registry.SetValue(currentVersion, "DisplayVersion", "23H2");
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Edge\BLBeacon", "version", "131.0.2903.86");
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\ClickToRun\Configuration", "VersionToReport", "16.0.17928.20114");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
            var lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tweaks.txt"));
            return new RegistryTweakService(new RegistryTweakRepository(0, false, lines, null), new RestorePointService());
        }

        /// <summary>
        /// List items as Form1 makes them: one per supported tweak, named by its id.
        /// </summary>
        public static List<ListViewItem> ListItems(RegistryTweakService service)
        {
            return service.RegistryTweaks.Where(tweak => tweak.SupportedOnThisMachine)
                .Select(tweak => new ListViewItem(tweak.Title) { Name = tweak.Id.ToString(CultureInfo.InvariantCulture), Checked = tweak.TweakEnabled })
                .ToList();
        }
    }
}
