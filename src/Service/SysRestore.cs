using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace DoNotSpy11.Service
{
    /// <summary>
    /// Creates restore points and turns System Restore on through Windows' srclient.dll.
    /// </summary>
    public static class SysRestore
    {
        public const int ERROR_SUCCESS = 0;
        private const int BeginSystemChange = 100;
        private const int EndSystemChange = 101;

        /// <summary>
        /// Windows' restore point types.
        /// </summary>
        public enum RestoreType
        {
            ApplicationInstall = 0,
            ApplicationUninstall = 1,
            Restore = 6,
            Checkpoint = 7,
            DeviceDriverInstall = 10,
            ModifySettings = 12,
            CancelledOperation = 13
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        private struct RestorePointInfo
        {
            public int dwEventType;
            public int dwRestorePtType;
            public long llSequenceNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szDescription;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct StateMgrStatus
        {
            public int nStatus;
            public long llSequenceNumber;
        }

        [DllImport("srclient.dll", CharSet = CharSet.Unicode)]
        private static extern bool SRSetRestorePointW(ref RestorePointInfo pRestorePtSpec, out StateMgrStatus pSMgrStatus);

        [DllImport("srclient.dll", CharSet = CharSet.Unicode)]
        private static extern int EnableSR(string drive);

        /// <summary>
        /// Begins a restore point and returns the status; seqNum receives its sequence number.
        /// </summary>
        public static int StartRestore(string description, RestoreType type, ref long seqNum)
        {
            var info = new RestorePointInfo
            {
                dwEventType = BeginSystemChange,
                dwRestorePtType = (int)type,
                llSequenceNumber = 0,
                szDescription = description
            };
            SRSetRestorePointW(ref info, out var status);
            seqNum = status.llSequenceNumber;
            return status.nStatus;
        }

        /// <summary>
        /// Ends the restore point with the given sequence number and returns the status.
        /// </summary>
        public static int EndRestore(long seqNum)
        {
            var info = new RestorePointInfo
            {
                dwEventType = EndSystemChange,
                dwRestorePtType = 0,
                llSequenceNumber = seqNum,
                szDescription = ""
            };
            SRSetRestorePointW(ref info, out var status);
            return status.nStatus;
        }

        /// <summary>
        /// Turns System Restore on for the system drive; 0 means done.
        /// </summary>
        public static int EnableSystemRestore()
        {
            return EnableSR(Environment.GetEnvironmentVariable("SystemDrive") + "\\");
        }

        /// <summary>
        /// Windows keeps RPSessionInterval = 1 while System Restore is on.
        /// </summary>
        public static bool SystemRestoreIsEnabled()
        {
            var value = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\SystemRestore", "RPSessionInterval", 0);
            return value != null && value.ToString() == "1";
        }
    }
}
