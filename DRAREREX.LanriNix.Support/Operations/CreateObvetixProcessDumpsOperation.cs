/*
 * Writes a memory dump for every running process that the WMI process list knows about.
 * ExecuteOperation first refreshes the cached list, then walks all system processes and looks each
 * id up in that cache. Each match is dumped to the support dumps folder, in a subfolder named
 * after its node when one is known. A failed dump goes to Guard.LogAndFail; otherwise the
 * operation returns true.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.BaseUtils;
using Support;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class CreateObvetixProcessDumpsOperation : AbstractOperation
    {
        private readonly WmiProcessInformationObtainer _processInformationObtainer;
        /// <summary>
        /// Filled by updateProcessInformationCache; tryGetObvetixProcessInfo reads it, so the
        /// refresh must run before any lookup.
        /// </summary>
        private IEnumerable<ProcessInformation> _informations;

        public CreateObvetixProcessDumpsOperation()
        {
            Description = StringResources.CreateObvetixProcessDumpsOperation_Desc;
            
            _processInformationObtainer = new WmiProcessInformationObtainer();
        }
        
        protected override bool ExecuteOperation()
        {
            updateProcessInformationCache();

            foreach (var process in Process.GetProcesses())
            using (process)
            {
                ProcessInformation processInfo;
                if (tryGetObvetixProcessInfo(process.Id, out processInfo))
                {
                    string fileName = Locations.SupportDumpsFolder;
                    // An empty NodeName leaves the dump directly in the dumps folder; otherwise
                    // the node subfolder is created on first use.
                    if (!string.IsNullOrEmpty(processInfo.NodeName))
                    {
                        fileName = Path.Combine(fileName, processInfo.NodeName);
                        
                        if (!Directory.Exists(fileName))
                        {
                            Directory.CreateDirectory(fileName);
                        }
                    }

                    // The process id keeps two instances of the same program apart, e.g. Name
                    // Server with id 4120 gives Server_4120.dmp.
                    fileName = Path.Combine(fileName, processInfo.Name + "_" + process.Id + ".dmp");

                    if (!ProcessDumpWriter.Write(process, fileName))
                    {
                        Guard.LogAndFail("Can't receive dump for the process'" + fileName + "'");
                    }
                }
            }

            return true;
        }

        private void updateProcessInformationCache()
        {
            _informations = _processInformationObtainer.Obtain(true);
        }

        private bool tryGetObvetixProcessInfo(int id, out ProcessInformation processInfo)
        {
            // ProcessId is compared as a string, so the integer id is converted first;
            // FirstOrDefault returns the first entry with that id, or null when there is none.
            processInfo = _informations.FirstOrDefault(processInformation => processInformation.ProcessId == id.ToString());
            return (processInfo != null);
        }
    }
}
