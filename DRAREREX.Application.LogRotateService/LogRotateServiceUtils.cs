/*
 * Static helpers that read installation facts from the registry: the install directory, its bin
 * subfolder, and two flags that depend on the install type and the raft feature.
 */
using DRAREREX.Framework.BaseUtils.WindowsRegistry;
using System.IO;

namespace DRAREREX.Application.LogRotateService
{
    public class LogRotateServiceUtils
    {
        public static string GetHomeDir()
        {
            return Path.Combine(GetProductInstallDir(), "bin");
        }

        public static string GetProductInstallDir()
        {
            return RegistryHelper.GetObvetixNextInstallDir();
        }

        public static bool IsFollowStandaloneNgp
        {
            // This and IsFollowSupervisor never both return true, and on a non-server install both
            // return false.
            get
            {
                return RegistryHelper.GetInstallType().IsServer() && !RegistryHelper.GetRaftFeature();
            }
        }

        public static bool IsFollowSupervisor
        {
            get
            {
                return RegistryHelper.GetInstallType().IsServer() && RegistryHelper.GetRaftFeature();
            }
        }
    }
}
