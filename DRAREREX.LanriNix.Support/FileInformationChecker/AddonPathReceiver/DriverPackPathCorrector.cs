/*
 * Wraps another receiver and removes the version folder from a driver pack path. The first path
 * that ends, ignoring case, in Ipint.DriverPack\3.0.0\ loses its trailing 3.0.0\ and is moved to
 * the end of the list. All other paths pass through unchanged. A null result from the inner
 * receiver is returned as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAREREX.Framework.BaseUtils;
using Microsoft.Win32;

namespace DRAREREX.LanriNix.Support.FileInformationChecker.AddonPathReceiver
{
    public class DriverPackPathCorrector : IAddonPathReceiver
    {
        private const string VERSION_PATTERN = @"3.0.0\";
        private const string PATH_PATTERN = @"Ipint.DriverPack\3.0.0\";
        private readonly IAddonPathReceiver _receiver;

        public DriverPackPathCorrector(IAddonPathReceiver receiver)
        {
            _receiver = Guard.ArgumentNotNull(receiver, "receiver");
        }

        public IEnumerable<string> ReceiverForm(RegistryKey registryKey)
        {
            var paths = _receiver.ReceiverForm(registryKey);
            if (paths == null)
                return paths;

            var files = new List<string>(paths);
            // Only the first match is corrected; any later match stays as it is.
            var path = files.FirstOrDefault(predicate);
            if (!String.IsNullOrEmpty(path))
            {
                files.Remove(path);

                // Cuts off exactly VERSION_PATTERN.Length characters, which is 6. For example,
                // C:\X\Ipint.DriverPack\3.0.0\ becomes C:\X\Ipint.DriverPack\ and keeps its
                // trailing backslash.
                var newPath = path.Substring(0, path.Length - VERSION_PATTERN.Length);
                files.Add(newPath);
            }
            return files;
        }

        private static bool predicate(string path)
        {
            // A path shorter than the pattern cannot end with it, so it is rejected before both
            // strings are lowercased.
            if (path.Length < PATH_PATTERN.Length)
                return false;

            return path.ToLower().EndsWith(PATH_PATTERN.ToLower());
        }
    }
}
