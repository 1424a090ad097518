/*
 * Detects the processor architecture and the Windows version when constructed and keeps them in
 * public fields. The constructor sets CurrentPlatform through GetNativeSystemInfo, or
 * GetSystemInfo on older systems, then sets the version flags from Environment.OSVersion and the
 * product type from GetVersionEx. CheckOSInfo combines those flags with the service pack number to
 * decide whether setup may go on, and Print formats them for the log.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Setup
{
    public class SetupOSInfo
    {
        /// <summary>
        /// RegistryHelper.GetRegistryView takes this type too, where all selects the default
        /// registry view.
        /// </summary>
        public enum Platform
        {
            amd64,
            x86,
            all
        } ;

        public bool bWinVista;
        public bool bWin7_Server2008R2;
        public bool bWinServer2008R2;
        public bool bWinXP;
        public bool bWin2008;
        public bool bVistaPlatform;

        public bool bWin8_WinServer2012;
        public bool bWin81_WinServer2012R2;
        public bool bWin10_WinServer2016;

        private OperatingSystem osInfo;
        /// <summary>
        /// wProductType from GetVersionEx; 1 marks a workstation edition and any other value a
        /// server edition.
        /// </summary>
        private byte productType;

        private const UInt16 PROCESSOR_ARCHITECTURE_INTEL = 0;
        private const UInt16 PROCESSOR_ARCHITECTURE_IA64 = 6;
        private const UInt16 PROCESSOR_ARCHITECTURE_AMD64 = 9;
        private const UInt16 PROCESSOR_ARCHITECTURE_UNKNOWN = 0xffff;

        /// <summary>
        /// Mirrors the Win32 SYSTEM_INFO layout field by field; only wProcessorArchitecture is
        /// read.
        /// </summary>
        private struct SYSTEM_INFO
        {
            public UInt16 wProcessorArchitecture;
            public UInt16 wReserved;
            public UInt32 dwPageSize;
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public UIntPtr dwActiveProcessorMask;
            public UInt32 dwNumberOfProcessors;
            public UInt32 dwProcessorType;
            public UInt32 dwAllocationGranularity;
            public UInt16 wProcessorLevel;
            public UInt16 wProcessorRevision;
        };

        /// <summary>
        /// Mirrors OSVERSIONINFOEX with the service pack text held inline in 128 characters.
        /// </summary>
        private struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        [DllImport("kernel32.dll")]
        static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        [DllImport("kernel32.dll")]
        static extern void GetSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        [DllImport("kernel32.dll")]
        static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        /// <summary>
        /// Starts as x86 and is replaced by the detected value in the constructor.
        /// </summary>
        public Platform CurrentPlatform = Platform.x86;

        public SetupOSInfo()
        {
            CurrentPlatform = GetOperationSystemPlatform();
            GetOSVersion();
        }

        public bool CheckOSInfo()
        {
            int ServicePackNum = 0;
            try
            {
                // ServicePack is text such as "Service Pack 2"; from index 12 this leaves " 2",
                // and int.Parse accepts the leading space and gives 2. With no service pack the
                // text is empty, Substring throws, a warning is logged and the number stays 0.
                ServicePackNum = int.Parse(osInfo.ServicePack.Substring(12));
            }
            catch (Exception ex)
            {
                Program.Logger.Warn("Unable to parse service pack number. Exception: " + ex.Message);
                Program.Logger.Warn("Service pack string: " + osInfo.ServicePack);
            }
            // Passes Vista and Server 2008 with SP2 or later, 6.1 with SP1 or later, and any 6.2,
            // 6.3 or 10.0 version whatever its service pack; everything else falls through.
            if (bWinVista == true && ServicePackNum >= 2 ||
                bWin7_Server2008R2 == true && ServicePackNum >= 1 ||
                bWin2008 == true && ServicePackNum >= 2||
                bWin8_WinServer2012||
                bWin81_WinServer2012R2||
                bWin10_WinServer2016)
            {
                return true;
            }
            Program.Logger.Error("This OS is not supported.");
            // Silent installs stop here without showing a dialog.
            if (Program.IsSilentInstall)
                return false;

            // Interactive installs get a Yes/No box; answering No returns true and Yes returns
            // false.
            return MessageBox.Show(Program.GetString("ErrorBadWinVer"), "Redist", MessageBoxButtons.YesNo, MessageBoxIcon.Stop) == System.Windows.Forms.DialogResult.No;
        }

        private void GetOSVersion()
        {
            osInfo = Environment.OSVersion;

            OSVERSIONINFOEX osVerInfo;
            osVerInfo = new OSVERSIONINFOEX();
            // GetVersionEx needs the structure size set first; if the call fails the zeroed
            // structure leaves productType at 0, which the checks below count as a non-workstation
            // product.
            osVerInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
            GetVersionEx(ref osVerInfo);
            productType = osVerInfo.wProductType;

            // from http://www.osnews.com/story/19476/WinNT_4_to_Windows_Vista_Version_Numbers
            bWinVista = osInfo.Version.Major == 6 && osInfo.Version.Minor == 0 && productType == 1;
            // Win2008 = Server2008
            bWin2008 = osInfo.Version.Major == 6 && osInfo.Version.Minor == 0 && productType != 1;

            // 6.1 covers both Windows 7 and Server 2008 R2; bWinServer2008R2 below picks out the
            // server editions by product type.
            bWin7_Server2008R2 = osInfo.Version.Major == 6 && osInfo.Version.Minor == 1;
            bWin8_WinServer2012 = osInfo.Version.Major == 6 && osInfo.Version.Minor == 2;
            bWin81_WinServer2012R2 = osInfo.Version.Major == 6 && osInfo.Version.Minor == 3;
            bWin10_WinServer2016 = osInfo.Version.Major == 10 && osInfo.Version.Minor == 0;

            bWinServer2008R2 = bWin7_Server2008R2 && productType != 1;
            // Every 6.x version, from 6.0 to 6.3, sets this flag.
            bVistaPlatform = osInfo.Version.Major == 6;
        }

        private Platform GetOperationSystemPlatform()
        {
            SYSTEM_INFO sysInfo = new SYSTEM_INFO();

            // GetNativeSystemInfo exists from version 5.1 on and reports the real architecture
            // even for a 32-bit process on 64-bit Windows; older versions use GetSystemInfo.
            if (Environment.OSVersion.Version.Major > 5 ||
                (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1))
            {
                GetNativeSystemInfo(ref sysInfo);
            }
            else
            {
                GetSystemInfo(ref sysInfo);
            }

            switch (sysInfo.wProcessorArchitecture)
            {
                // IA64 is grouped with AMD64 as amd64, and any value not listed gives all.
                case PROCESSOR_ARCHITECTURE_IA64:
                case PROCESSOR_ARCHITECTURE_AMD64:
                    return Platform.amd64;
                case PROCESSOR_ARCHITECTURE_INTEL:
                    return Platform.x86;
                default:
                    return Platform.all;
            }
        }

        public string Print()
        {
            // Formats the detected platform and most version flags into one log line;
            // bWinServer2008R2 and bWinXP are not included.
            return string.Format(@"Operating system info. Platform: {0} bWinVista = {1} bWin7_Server2008R2 = {2} bWin2008 = {3} bVistaPlatform = {4} bWin8_WinServer2012 = {5}" +
                                                      "bWin81_WinServer2012R2 = {6}" +
                                                      "bWin10_WinServer2016 = {7}",
                CurrentPlatform.ToString(), bWinVista, bWin7_Server2008R2, bWin2008, bVistaPlatform, bWin8_WinServer2012, bWin81_WinServer2012R2, bWin10_WinServer2016);
        }
    }
}
