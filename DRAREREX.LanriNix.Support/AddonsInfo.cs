/*
 * The versions of the installed add-on packs that the system information page shows; empty when a
 * pack is not installed.
 */
using DRAREREX.Framework.BaseUtils.WindowsRegistry;

namespace DRAREREX.LanriNix.Support
{
    internal static class AddonsInfo
    {
        public static string GetIpDriverPackVersion()
        {
            return RegistryHelper.GetDriversVersion();
        }

        public static string GetDetectorPackVersion()
        {
            return RegistryHelper.GetDetectorsVersion();
        }
    }
}
