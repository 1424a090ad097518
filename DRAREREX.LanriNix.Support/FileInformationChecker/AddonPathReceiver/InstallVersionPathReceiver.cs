/*
 * Reads the InstallPath value from an add-on's registry key and returns it as a one-item list. The
 * list is empty when the value is missing or empty. This receiver takes no inner receiver, so it
 * can end a chain of wrapping receivers.
 */
using System.Collections.Generic;
using DRAREREX.Framework.BaseUtils;
using Microsoft.Win32;

namespace DRAREREX.LanriNix.Support.FileInformationChecker.AddonPathReceiver
{
    public class InstallVersionPathReceiver : IAddonPathReceiver
    {
        private const string REGISTRY_ADDONS_INSTALL_PATH_KEY = "InstallPath";

        #region IAddonPathReceiver Members

        public IEnumerable<string> ReceiverForm(RegistryKey registryKey)
        {
            var result = new List<string>();

            // The as cast turns a value of any other registry type, such as a DWORD, into null,
            // and that value is skipped.
            var path = registryKey.GetValue(REGISTRY_ADDONS_INSTALL_PATH_KEY) as string;
            if (!string.IsNullOrEmpty(path))
            {
                result.Add(path);
            }

            return result;
        }

        #endregion
    }
}
