/*
 * Gathers log files and crash dumps into the support logs and dumps folders. Each block builds a
 * fresh DirectoryScan with its own masks, so masks from one block never apply to the next.
 * GetAllFilesAndCopy or CopyDirectoryWithContent then applies those masks to one source folder at
 * a time. Logs come from the server, bin, client, driver pack, supervisor, log-rotate archive and
 * installer folders, plus client statistics. Dumps come from the user's CrashDumps folder, client
 * data, server logs and supervisor logs. The operation always returns true, so a failure shows
 * only as an exception.
 */
using System;
using System.IO;
using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.OEM;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class CopyLogAndDumpFilesOperation : AbstractOperation
    {
        public CopyLogAndDumpFilesOperation()
        {
            Description = StringResources.CopyLogAndDumpFilesOperation_Desc;
        }

        protected override bool ExecuteOperation()
        {
            using (var df = new DirectoryScan())
            {
                df.AddMask("*.log");
                // The second mask adds names that carry a suffix after .log, such as server.log.1,
                // alongside plain .log files.
                df.AddMask("*.log.*");

                Log.Debug("[CopyLogAndDumpFilesOperation] coping server logs.");
                df.GetAllFilesAndCopy(Locations.ServerLogsPath, Locations.SupportLogsFolder);
                df.GetAllFilesAndCopy(Locations.BinInInstallPath, Locations.SupportLogsFolder);
                
                Log.Debug("[CopyLogAndDumpFilesOperation] coping client logs.");
                df.GetAllFilesAndCopy(Locations.ObvetixLocalApplicationData, Locations.SupportLogsFolder);
                
                Log.Debug("[CopyLogAndDumpFilesOperation] coping drive pack logs.");
                df.GetAllFilesAndCopy(Locations.IPDriverPackPath, Locations.SupportLogsFolder);

                Log.Debug("[CopyLogAndDumpFilesOperation] coping supervisor logs.");
                // Supervisor logs are copied with CopyDirectoryWithContent rather than
                // GetAllFilesAndCopy, using the same two log masks.
                df.CopyDirectoryWithContent(Locations.SupervisorLogsPath, Locations.SupportLogsFolder);
            }

            using (var df = new DirectoryScan())
            {
                // The * mask takes every file of the statistics folder, and the copy lands in a
                // statistics subfolder of the support logs.
                df.AddMask("*");
                df.CopyDirectoryWithContent(Locations.ClientStatisticsFolder, Path.Combine(Locations.SupportLogsFolder, "statistics"));
            }

            using (var df = new DirectoryScan())
            {
                df.AddMask("*.zip");
                df.AddMask("*.log");
                df.CopyDirectoryWithContent(Locations.LogRotateArchivePath, Locations.SupportLogsFolder);
            }

            using (var df = new DirectoryScan()) 
            {
                df.AddMask("Fennevia*.log");
                // This mask is built from the OEM file-path-safe product name, so the file name it
                // matches follows the branding in use.
                df.AddMask(OemParameters.FilepathSafeProductName + "CustomActions.log");

                // TopDirectoryOnly keeps the search out of subfolders of the installation log
                // folder.
                df.GetAllFilesAndCopy(Locations.InstallationLogFolderPath, Locations.SupportLogsFolder, SearchOption.TopDirectoryOnly);
            }

            Log.Debug("[CopyLogAndDumpFilesOperation] coping crash dumps.");
            using (var df = new DirectoryScan())
            {
                df.AddMask("Fennevia*.dmp");
                df.AddMask("LicenseTool*.dmp");
                
                // Only dumps whose names start with Fennevia or LicenseTool are taken from the
                // CrashDumps folder under the current user's local application data.
                string localDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                df.CopyDirectoryWithContent(Path.Combine(localDataPath, "CrashDumps"), Locations.SupportDumpsFolder);
            }

            using (var df = new DirectoryScan())
            {
                // These sources were already scanned for logs; this pass picks up their .dmp
                // files, so the same folders feed both the logs folder and the dumps folder.
                df.AddMask("*.dmp");
                df.GetAllFilesAndCopy(Locations.ObvetixLocalApplicationData, Locations.SupportDumpsFolder);
                df.GetAllFilesAndCopy(Locations.ServerLogsPath, Locations.SupportDumpsFolder);
                df.CopyDirectoryWithContent(Locations.SupervisorLogsPath, Locations.SupportDumpsFolder);
            }

            return true;
        }
    }
}
