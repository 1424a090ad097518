/*
 * Copies the installation's configuration into the report folder, then asks Consul to save a
 * snapshot. Config.local, Config.shared and Tickets come from the server config path, and the two
 * dictionary folders come from the install path. The supervisor configuration is copied with the
 * RaFT Metadata and Update paths passed as an extra list. After that, every .config and .xml file
 * under the bin folder and the local application data folder goes to the report folder. The
 * targets are the folders CreateTempDirectoryOperation creates.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;
using Support;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class CopyConfigFileOperation : AbstractOperation
    {
        public CopyConfigFileOperation()
        {
            Description = StringResources.CopyConfigFileOperation_Desc;
        }

        /// <summary>
        /// None of the directory copies is checked, so only the Consul snapshot decides the
        /// returned value; an exception from any copy passes straight to the caller.
        /// </summary>
        protected override bool ExecuteOperation()
        {
            // common 
            DirectoryScan.CopyDirectoryStructure(Path.Combine(Locations.ServerConfigPath, "Config.local"), Locations.ConfigFolder);

            DirectoryScan.CopyDirectoryStructure(Path.Combine(Locations.InstallPath, "Dictionary.local"), Locations.DictionaryLocalFolder);
            DirectoryScan.CopyDirectoryStructure(Path.Combine(Locations.InstallPath, "Dictionary.shared"), Locations.DictionarySharedFolder);

            DirectoryScan.CopyDirectoryStructure(Path.Combine(Locations.ServerConfigPath, "Config.shared"), Locations.SupportSharedDatabaseFolder);

            DirectoryScan.CopyDirectoryStructure(Path.Combine(Locations.ServerConfigPath, "Tickets"), Locations.SupportTicketsFolder);

            //Supervisor
            DirectoryScan.CopyDirectoryStructure(Locations.SupervisorConfigPath, Locations.SupervisorConfigFolder, true, new[] { @"RaFT\Metadata", @"RaFT\Update" });

            // others
            using (var df = new DirectoryScan())
            {
                // Both masks stay registered on the same scanner, so both copy calls below pick up
                // .config and .xml files.
                df.AddMask("*.config");
                df.AddMask("*.xml");
                df.GetAllFilesAndCopy(Locations.BinInInstallPath, Locations.ReportFolder);
                
                df.GetAllFilesAndCopy(Locations.ObvetixLocalApplicationData, Locations.ReportFolder);
            }

            // save snapshot
            var supervisorBinaryPath = DRAREREX.Framework.BaseUtils.WindowsRegistry.RegistryHelper.GetSupervisorBinaryPath();
            // Starts true so that a machine with no supervisor binary path in the registry skips
            // the snapshot and still reports success.
            var snapshotDone = true;

            if (!string.IsNullOrEmpty(supervisorBinaryPath))
            {
                var snapshotFilePath = Path.Combine(Locations.ReportFolder, "svisor.backup2");
                var consulExecutable = Path.Combine(supervisorBinaryPath, "consul.exe");
                
                var processStartInfo = new System.Diagnostics.ProcessStartInfo
                {
                    WorkingDirectory = Locations.ReportFolder,
                    Arguments = string.Format("snapshot save \"{0}\"", snapshotFilePath),
                    FileName = consulExecutable,
                };

                // The process is held in the inherited CurrentProcess property while it runs and
                // is disposed when the block ends.
                using (CurrentProcess = new ProcessEx(processStartInfo))
                {
                    // StartEx gets 60000 ms, one minute, and its boolean becomes the operation's
                    // result.
                    snapshotDone = CurrentProcess.StartEx(Settings.PROCESS_EXECUTION_TIMEOUT);
                }
            }
            
            return snapshotDone;
        }
    }
}
