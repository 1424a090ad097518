/*
 * One process as the process list shows it: names, ids (as text, as WMI gives them), the node its
 * server process serves, sizes (working set and virtual in MB, transfers in KB) and CPU times in
 * 100-ns units, with the time they were sampled.
 */
using System;

namespace Support
{
    public class ProcessInformation
    {
        public string Name { get; set; }
        public bool IsObvetixProcess { get; set; }
        public string CommandLine { get; set; }
        public string ProcessId { get; set; }
        public string ParentProcessId { get; set; }
        public string NodeName { get; set; }
        public ulong WorkingSetSize { get; set; }
        public ulong VirtualSize { get; set; }
        public ulong ReadTransferCount { get; set; }
        public ulong WriteTransferCount { get; set; }
        public ulong UserModeTime { get; set; }
        public ulong KernelModeTime { get; set; }
        public DateTime SamplingTime { get; set; }
        public string OwnerDomain { get; set; }
        public string OwnerName { get; set; }
    }
}
