using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace DRAREREX.Framework.BaseUtils.WindowsRegistry
{
    /// <summary>The product's registry keys and the values the programs, the installer and its actions share.</summary>
    public static class RegistryHelper
    {
        private const string VENDOR_SUBPATH = @"SOFTWARE\Belnorio";

        public static readonly RegKey LANRINIX_REGKEY = new RegKey(RegistryHive.LocalMachine, VENDOR_SUBPATH + @"\LanriNix");
        public static readonly RegKey INSTALL_PROPERTY_INFO_REGKEY = LANRINIX_REGKEY.ChildRegKey("InstallPropertyInfo");
        public static readonly RegKey HKCU_INSTALL_PROPERTY_INFO_REGKEY = new RegKey(RegistryHive.CurrentUser, INSTALL_PROPERTY_INFO_REGKEY.SubPath);
        /// <summary>The key of the host service (NGP); its NTServiceOpts holds the service's options.</summary>
        public static readonly RegKey NGP_REGKEY = new RegKey(RegistryHive.LocalMachine, VENDOR_SUBPATH + @"\NGP");
        public static readonly RegKey HKCU_NGP_REGKEY = new RegKey(RegistryHive.CurrentUser, NGP_REGKEY.SubPath);
        public static readonly RegKey DRIVERPACK_REGKEY = new RegKey(RegistryHive.LocalMachine, VENDOR_SUBPATH + @"\DriverPack");
        public static readonly RegKey DETECTORPACK_REGKEY = new RegKey(RegistryHive.LocalMachine, VENDOR_SUBPATH + @"\DetectorPack");

        private const string NT_SERVICE_OPTS = "NTServiceOpts";
        private const string VERSION = "Version";

        /// <summary>The keys where an installed driver pack leaves its Version.</summary>
        public static string[] DrvpackVendorSpecidifcKeys => new[] { DRIVERPACK_REGKEY.FullPath };

        public static string[] DetpackVendorSpecidifcKeys => new[] { DETECTORPACK_REGKEY.FullPath };

        public static void RemoveSubKeyTree(IEnumerable<RegKey> keys)
        {
            foreach (var key in keys)
            {
                using (var baseKey = key.BaseKey())
                    baseKey.DeleteSubKeyTree(key.SubPath, false);
            }
        }

        /// <summary>The installed driver pack's version, or an empty string when none is installed.</summary>
        public static string GetDriversVersion()
        {
            return DRIVERPACK_REGKEY.GetStrValue(VERSION).GetDataOrStrEmpty();
        }

        public static string GetDetectorsVersion()
        {
            return DETECTORPACK_REGKEY.GetStrValue(VERSION).GetDataOrStrEmpty();
        }

        public static string GetNGPNTServiceOpts()
        {
            return NGP_REGKEY.GetStrValue(NT_SERVICE_OPTS).GetDataOrStrEmpty();
        }

        public static void SetNGPNTServiceOpts(string serviceOpts)
        {
            NGP_REGKEY.GetStrValue(NT_SERVICE_OPTS).SetData(serviceOpts);
        }

        public static string GetObvetixNextInstallDir()
        {
            return LANRINIX_REGKEY.GetStrValue("InstallDir").GetDataOrStrEmpty();
        }

        /// <summary>The install type that setup stored, or No when none is stored.</summary>
        public static InstallType GetInstallType()
        {
            InstallType result;
            return Enum.TryParse(INSTALL_PROPERTY_INFO_REGKEY.GetStrValue("InstallType").GetDataOrStrEmpty(), out result)
                ? result : InstallType.No;
        }

        public static bool GetRaftFeature()
        {
            return INSTALL_PROPERTY_INFO_REGKEY.GetStrValue("RaftFeature").GetDataOrStrEmpty() == "1";
        }

        // The support tool (051): the keys it exports, the product's version and folders.
        /// <summary>The vendor's keys, machine-wide and the user's.</summary>
        public static readonly RegKey NORVIVIO_REGKEY = new RegKey(RegistryHive.LocalMachine, VENDOR_SUBPATH);
        public static readonly RegKey HKCU_NORVIVIO_REGKEY = new RegKey(RegistryHive.CurrentUser, VENDOR_SUBPATH);
        public static readonly RegKey POSTGRESQL_REGKEY = new RegKey(RegistryHive.LocalMachine, @"SOFTWARE\PostgreSQL");
        public static readonly RegKey SERVICES_REGKEY = new RegKey(RegistryHive.LocalMachine, @"SYSTEM\CurrentControlSet\Services");
        public static readonly RegKey TAO_REGKEY = new RegKey(RegistryHive.LocalMachine, @"SOFTWARE\ACE\TAO");
        public static readonly RegKey VC_REDIS_REGKEY = new RegKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\DevDiv\VC\Servicing\8.0");
        private static readonly RegKey WINDOWS_CURRENT_VERSION_REGKEY = new RegKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion");

        public static string GetProductVersion()
        {
            return LANRINIX_REGKEY.GetStrValue(VERSION).GetDataOrStrEmpty();
        }

        public static string GetInstallPathOfProduct()
        {
            return GetObvetixNextInstallDir();
        }

        /// <summary>The host service's configuration folder (Config.local, Config.shared, Tickets, RaFT).</summary>
        public static string GetServerConfigPath()
        {
            return NGP_REGKEY.GetStrValue("ConfigPath").GetDataOrStrEmpty();
        }

        public static string GetNgpLogsPath()
        {
            return NGP_REGKEY.GetStrValue("LogsPath").GetDataOrStrEmpty();
        }

        /// <summary>The folder of the cluster supervisor's programs (consul), empty without RaFT.</summary>
        public static string GetSupervisorBinaryPath()
        {
            return NGP_REGKEY.GetStrValue("SupervisorBinaryPath").GetDataOrStrEmpty();
        }

        public static string GetInstallPathOfDriverPack()
        {
            return DRIVERPACK_REGKEY.GetStrValue("InstallPath").GetDataOrStrEmpty();
        }

        /// <summary>The base folder of the first PostgreSQL installation registered, or an empty string.</summary>
        public static string GetPostgreInstallationPath()
        {
            var installations = POSTGRESQL_REGKEY.ChildRegKey("Installations");
            using (var key = installations.Open(false))
            {
                var first = key == null ? null : key.GetSubKeyNames().FirstOrDefault();
                return first == null ? string.Empty : installations.ChildRegKey(first).GetStrValue("Base Directory").GetDataOrStrEmpty();
            }
        }

        /// <summary>Windows' Common Files folder.</summary>
        public static string GetPathOfCommonFiles()
        {
            return WINDOWS_CURRENT_VERSION_REGKEY.GetStrValue("CommonFilesDir").GetDataOrStrEmpty();
        }
    }

    public enum InstallType
    {
        Client,
        ServerClient,
        RaftServer,
        No
    }

    public static class InstallTypeExtensions
    {
        public static bool IsServer(this InstallType installType)
        {
            return installType == InstallType.ServerClient || installType == InstallType.RaftServer;
        }
    }
}
