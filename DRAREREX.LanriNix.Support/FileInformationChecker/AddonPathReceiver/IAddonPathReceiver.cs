/*
 * Shared contract that maps a registry key to folder paths, which lets receivers wrap one another.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace DRAREREX.LanriNix.Support.FileInformationChecker.AddonPathReceiver
{
    public interface IAddonPathReceiver
    {
        IEnumerable<string> ReceiverForm(RegistryKey registryKey);
    }
}
