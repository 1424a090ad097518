/*
 * Wraps another add-on path receiver and adds one more folder to its results. The wrapped receiver
 * reads the registry key first, so its paths keep their order. A shared Belnorio drivers folder
 * under the Program Files common files is then appended, but only if that folder exists on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DRAREREX.Framework.BaseUtils;
using Microsoft.Win32;

namespace DRAREREX.LanriNix.Support.FileInformationChecker.AddonPathReceiver
{
    public class DriversPathReceiver : IAddonPathReceiver
    {
        private readonly IAddonPathReceiver _receiver;

        public DriversPathReceiver(IAddonPathReceiver receiver)
        {
            _receiver = Guard.ArgumentNotNull(receiver, "receiver");
        }

        public IEnumerable<string> ReceiverForm(RegistryKey registryKey)
        {
            var paths = new List<string>(_receiver.ReceiverForm(registryKey));

            var driversPath = getDirectoryPath();
            if (!String.IsNullOrEmpty(driversPath))
                paths.Add(driversPath);

            return paths;
        }

        private static string getDirectoryPath()
        {
            // ProgramFiles(x86) is set only on 64-bit Windows, so on a 32-bit system the lookup
            // falls back to ProgramFiles. If neither variable is set, nothing is added.
            var programFilesPath = System.Environment.GetEnvironmentVariable("ProgramFiles(x86)") ??
                                   System.Environment.GetEnvironmentVariable("ProgramFiles");

            if (programFilesPath == null)
                return null;

            var driversPath = Path.Combine(programFilesPath, String.Format(@"Common Files\{0}\Drivers", "Belnorio"));
            if (Directory.Exists(driversPath))
                return driversPath;

            // Returning null instead of a folder that does not exist lets ReceiverForm skip it.
            return null;
        }
    }
}
