/*
 * Restarts Windows: takes the shutdown privilege for this process, then asks Windows to exit
 * with the given option, forcing applications closed when told to.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Setup.WindowsController
{
    public enum RestartOptions
    {
        Reboot = 0x02
    }

    public static class WindowsController
    {
        private const int EWX_FORCE = 0x04;
        private const int TOKEN_ADJUST_PRIVILEGES = 0x20;
        private const int TOKEN_QUERY = 0x08;
        private const int SE_PRIVILEGE_ENABLED = 0x02;

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TokenPrivileges
        {
            public int PrivilegeCount;
            public long Luid;
            public int Attributes;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LookupPrivilegeValue(string systemName, string name, out long luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAll, ref TokenPrivileges newState,
            int bufferLength, IntPtr previousState, IntPtr returnLength);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ExitWindowsEx(int flags, int reason);

        public static void ExitWindows(RestartOptions how, bool force)
        {
            IntPtr token;
            var privileges = new TokenPrivileges { PrivilegeCount = 1, Attributes = SE_PRIVILEGE_ENABLED };
            if (!OpenProcessToken(Process.GetCurrentProcess().Handle, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out token)
                || !LookupPrivilegeValue(null, "SeShutdownPrivilege", out privileges.Luid)
                || !AdjustTokenPrivileges(token, false, ref privileges, 0, IntPtr.Zero, IntPtr.Zero)
                || Marshal.GetLastWin32Error() != 0)
            {
                throw new PrivilegeException("Unable to get the shutdown privilege, error " + Marshal.GetLastWin32Error());
            }
            if (!ExitWindowsEx((int)how | (force ? EWX_FORCE : 0), 0))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }
    }
}
