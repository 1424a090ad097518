/*
 * Wraps another receiver and appends the Modules6Path and Modules8Path values from the same
 * registry key, in that order. A missing or empty value is skipped. A null result from the inner
 * receiver counts as an empty list, so this method never returns null.
 */
using System.Collections.Generic;
using DRAREREX.Framework.BaseUtils;
using Microsoft.Win32;

namespace DRAREREX.LanriNix.Support.FileInformationChecker.AddonPathReceiver
{
    public class DriverPackModulesPathReceiver : IAddonPathReceiver
    {
        private readonly IAddonPathReceiver _receiver;

        public DriverPackModulesPathReceiver(IAddonPathReceiver receiver)
        {
            _receiver = Guard.ArgumentNotNull(receiver, "receiver");
        }

        public IEnumerable<string> ReceiverForm(RegistryKey registryKey)
        {
            var paths = _receiver.ReceiverForm(registryKey);
            // Paths are copied into a new list, so appending never changes a collection the inner
            // receiver may still hold.
            var files = paths == null ? new List<string>() : new List<string>(paths);

            var modules6Path = registryKey.GetValue("Modules6Path") as string;
            if (!string.IsNullOrEmpty(modules6Path))
                files.Add(modules6Path);

            var modulesPath = registryKey.GetValue("Modules8Path") as string;
            if (!string.IsNullOrEmpty(modulesPath))
                files.Add(modulesPath);

            return files;
        }
    }
}
