/*
 * Reads running processes from WMI's Win32_Process class, optionally limited to the two server
 * executables, and turns each row into a ProcessInformation snapshot with scaled sizes and a
 * sampling time. Server processes are then renamed in a fixed order: those whose command line
 * carries a node name become node parents, their direct children inherit that node name, and each
 * server process is finally named from its object id with the node name in front. Failures are
 * logged and whatever list was assigned is returned, so callers get no exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;

using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.Utility;
using Support;

namespace DRAREREX.LanriNix.Support
{
    public class WmiProcessInformationObtainer : IProcessInformationObtainer
    {
        /// <summary>
        /// Returns an empty list when the query or any row conversion throws, because result is
        /// replaced only once ToList completes; a failure while renaming still returns the full,
        /// partly renamed list.
        /// </summary>
        public IEnumerable<ProcessInformation> Obtain(bool showOnlyObvetixProcesses)
        {
            List<ProcessInformation> result = new List<ProcessInformation>();
            
            try
            {
                var query = "SELECT * FROM Win32_Process WHERE ProcessId > 0";

                if (showOnlyObvetixProcesses)
                {
                    // The filter compares names exactly, while IsObvetixProcess matches
                    // substrings, so the unfiltered list can flag more processes.
                    var where = String.Format("(Name = \"{0}\" OR Name = \"{1}\")", NATIVE_SERVER_HOST_NAME, GlobalConsts.MainProgramFileName);
                    query = String.Format("{0} AND {1}", query, where);
                }
                
                using (var searcher = new ManagementObjectSearcher(query))
                using (var collection = searcher.Get())
                {
                    result = collection
                        .Cast<ManagementObject>()
                        .Select(mo =>
                        {
                            using (mo)
                            {
                                return getBaseProcessInfo(mo);
                            }
                        })
                        .ToList();
                }

                // Renaming runs over the complete list because children are found by
                // ParentProcessId among the collected processes.
                updateProcesInfoForObvetixProcesses(result);
            }
            catch (ManagementException ex)
            {
                Log.Debug(ex, "[WmiProcessInformationObtainer] Can't get information.");
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "[WmiProcessInformationObtainer] Obtain information failed.");
            }

            return result;
        }

        private void updateProcesInfoForObvetixProcesses(List<ProcessInformation> processInfoList)
        {
            var obvetixProcesses = processInfoList
                .Where(pinfo => pinfo.IsObvetixProcess)
                .ToList();

            // Node names must be set before setObvetixProcessName runs, since that step puts
            // NodeName in front of the name.
            var parentNodeProcesses = identifyParentNodeProcesses(obvetixProcesses);

            foreach (var nodeProcess in parentNodeProcesses)
            {
                setNodeNameForChildren(nodeProcess, obvetixProcesses);
            }

            obvetixProcesses.ForEach(setObvetixProcessName);
        }

        private List<ProcessInformation> identifyParentNodeProcesses(List<ProcessInformation> processInfoList)
        {
            var parentNodeProcesses = new List<ProcessInformation>();

            processInfoList.ForEach(pinfo =>
            {
                // CommandLine is an empty string when WMI could not supply it, which gives no
                // match; the group stops at whitespace, so "--ngp-node-name=N1 --x" yields N1.
                var match = _nodeNameRegex.Match(pinfo.CommandLine);

                if (match.Success)
                {
                    pinfo.NodeName = match.Groups["node"].Value;
                    parentNodeProcesses.Add(pinfo);
                }
            });

            return parentNodeProcesses;
        }

        /// <summary>
        /// Only direct children in the server-process list take the parent's node name, and a child
        /// that is itself a node parent is overwritten here.
        /// </summary>
        private void setNodeNameForChildren(ProcessInformation parentNodeProcess, List<ProcessInformation> processInfoList)
        {
            processInfoList
                .Where(pinfo => pinfo.ParentProcessId == parentNodeProcess.ProcessId)
                .ForEach(child =>
                {
                    child.NodeName = parentNodeProcess.NodeName;
                });
        }

        private static void setObvetixProcessName(ProcessInformation pinfo)
        {
            // The Arkiv case is tested first and ignores node names, so every matching process
            // shows simply as Arkiv.
            if (pinfo.Name.Contains("Arkiv"))
            {
                pinfo.Name = "Arkiv";
            }
            else if (pinfo.Name.Contains(NATIVE_SERVER_HOST_NAME))
            {
                var match = _objIdRegex.Match(pinfo.CommandLine);
                if (match.Success)
                {
                    pinfo.Name = match.Groups["objId"].Value;

                    // Only the part after the first dot is kept: object id "a.b.c" becomes "b.c",
                    // and with NodeName "N1" the name becomes "N1.b.c"; a dot at index 0 is left
                    // in place.
                    var delimeterPos = pinfo.Name.IndexOf('.');
                    if (delimeterPos > 0)
                        pinfo.Name = pinfo.Name.Substring(delimeterPos + 1);

                    if (!String.IsNullOrEmpty(pinfo.NodeName))
                        pinfo.Name = pinfo.NodeName + '.' + pinfo.Name;
                }
            }
        }

        private static ProcessInformation getBaseProcessInfo(ManagementObject mo)
        {
            string[] ownersNames = new string[2];
            // GetOwner writes the user name into index 0 and the domain into index 1 of the
            // argument array.
            mo.InvokeMethod("GetOwner", ownersNames);
            var ownerDomain = ownersNames[1];
            var ownerName = ownersNames[0];
            var name = getPropertySafely(mo, "Name");

            // Integer division truncates: 52428800 bytes of working set become 50 MB and 1536
            // bytes read become 1 KB; a missing numeric property reaches UInt64.Parse as an empty
            // string and throws, sending the whole query into Obtain's catch.
            ProcessInformation result = new ProcessInformation
            {
                Name = name,
                IsObvetixProcess = isObvetixProcess(name),
                CommandLine = getPropertySafely(mo, "CommandLine"),
                ProcessId = getPropertySafely(mo, "ProcessId"),
                ParentProcessId = getPropertySafely(mo, "ParentProcessId"),
                WorkingSetSize = UInt64.Parse(getPropertySafely(mo, "WorkingSetSize")) / 1024 / 1024,
                VirtualSize = UInt64.Parse(getPropertySafely(mo, "VirtualSize")) / 1024 / 1024,
                ReadTransferCount = UInt64.Parse(getPropertySafely(mo, "ReadTransferCount")) / 1024,
                WriteTransferCount = UInt64.Parse(getPropertySafely(mo, "WriteTransferCount")) / 1024,
                UserModeTime = UInt64.Parse(getPropertySafely(mo, "UserModeTime")),
                KernelModeTime = UInt64.Parse(getPropertySafely(mo, "KernelModeTime")),
                SamplingTime = DateTime.Now,
                OwnerDomain = ownerDomain,
                OwnerName = ownerName,
            };

            return result;
        }

        private static bool isObvetixProcess(string name)
        {
            return name.Contains(NATIVE_SERVER_HOST_NAME) || name.Contains(GlobalConsts.MainProgramFileName);
        }

        /// <summary>
        /// Returns an empty string both when the property is null and when reading it throws,
        /// logging only the latter.
        /// </summary>
        private static string getPropertySafely(ManagementObject mo, string name)
        {
            try
            {
                if (mo[name] != null)
                {
                    return mo[name].ToString();
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, String.Format("[WmiProcessInformationObtainer] : trying to read {0} property got error", 
                    name));
            }

            return String.Empty;
        }

        #region InnerDeclaration

        const string NATIVE_SERVER_HOST_NAME = "AppHost.exe";

        private static Regex _nodeNameRegex = new Regex("--ngp-node-name=(?<node>\\S+)", RegexOptions.Compiled);
        private static Regex _objIdRegex = new Regex("--object-id=(?<objId>\\S+)", RegexOptions.Compiled);

        #endregion
    }
}
