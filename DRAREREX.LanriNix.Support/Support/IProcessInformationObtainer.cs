/*
 * Contract for listing process information, with a flag that limits it to Obvetix processes.
 */
using System.Collections.Generic;

namespace Support
{
    public interface IProcessInformationObtainer
    {
        IEnumerable<ProcessInformation> Obtain(bool showOnlyObvetixProcesses);
    }
}
