/*
 * Lists the installed programs as Windows' uninstall list names them: the DisplayName and
 * DisplayVersion of each entry under the Uninstall keys of HKLM (and of its 32-bit view on 64-bit
 * Windows) and HKCU. An entry without a name is skipped; a key that is missing gives nothing.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace DRAREREX.LanriNix.Support
{
    internal class InstalledProgramInfoCollector
    {
        private const string UNINSTALL_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string UNINSTALL_KEY_WOW64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        public IEnumerable<ProgramInfo> Collect()
        {
            var programs = new List<ProgramInfo>();
            collect(Registry.LocalMachine, UNINSTALL_KEY, programs);
            collect(Registry.LocalMachine, UNINSTALL_KEY_WOW64, programs);
            collect(Registry.CurrentUser, UNINSTALL_KEY, programs);
            return programs;
        }

        private static void collect(RegistryKey root, string keyPath, List<ProgramInfo> programs)
        {
            using (var key = root.OpenSubKey(keyPath))
            {
                if (key == null)
                {
                    return;
                }
                foreach (var name in key.GetSubKeyNames())
                {
                    using (var entry = key.OpenSubKey(name))
                    {
                        var displayName = entry == null ? null : entry.GetValue("DisplayName") as string;
                        if (!string.IsNullOrEmpty(displayName))
                        {
                            programs.Add(new ProgramInfo(displayName, entry.GetValue("DisplayVersion") as string ?? string.Empty));
                        }
                    }
                }
            }
        }
    }
}
