using System;
using System.Collections.Generic;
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
