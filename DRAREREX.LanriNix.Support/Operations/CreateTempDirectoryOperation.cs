/*
 * Creates the working folder tree that later operations copy into: the temp, utility and report
 * folders plus the config, dictionary, logs, shared database, tickets, dumps and file-version
 * folders. CreateDirectory does nothing for a folder that already exists, so a second run does not
 * fail.
 */
using System.IO;
using DRAREREX.LanriNix.Support.Const;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class CreateTempDirectoryOperation : AbstractOperation
    {
        public CreateTempDirectoryOperation()
        {
            // Marked hidden and given no Description, unlike the visible operations.
            IsHidden = true;
        }
        
        protected override bool ExecuteOperation()
        {
            // CreateDirectory also builds any missing parent folders of each path.
            Directory.CreateDirectory(Locations.TempFolder);
            Directory.CreateDirectory(Locations.UtilityFolder);
            Directory.CreateDirectory(Locations.ReportFolder);

            Directory.CreateDirectory(Locations.ConfigFolder);

            Directory.CreateDirectory(Locations.DictionaryLocalFolder);
            Directory.CreateDirectory(Locations.DictionarySharedFolder);

            Directory.CreateDirectory(Locations.SupportLogsFolder);
            Directory.CreateDirectory(Locations.SupportSharedDatabaseFolder);
            Directory.CreateDirectory(Locations.SupportTicketsFolder);
            Directory.CreateDirectory(Locations.SupportDumpsFolder);
            Directory.CreateDirectory(Locations.SupportFileVersionsCheckingFolder);

            return true;
        }
    }
}
