/*
 * Builds the DataTable of components that setup offers for one install type and platform. Rows
 * form a two-level tree: the group rows REDIST, DRIVERS and BASE sit at level 0 under ROOT, and
 * each is followed by its component rows at level 1, keyed by the Ids of Program's prerequisite
 * objects. Values are passed by position in column order: Id, Need, Level, ParentID,
 * IsDistributive, IsToInstall, IsToInstallIfOldVersion, DisplayName. Rows given only seven values
 * leave DisplayName as DBNull. The server flags and platform set in the constructor decide which
 * rows appear and which are preselected.
 */
using System.Data;

namespace Setup
{
    public class InstallationTable
    {
        public class TableColumns
        {
            public const string Id                    = "ID";
            public const string Need                = "Need";
            public const string Level                = "Level";
            public const string ParentId            = "ParentID";
            public const string IsDistributive        = "IsDistributive";
            public const string IsToInstall            = "IsToInstall";
            public const string IsToInstallIfOldVersion = "IsToInstallIfOldVersion";
            public const string DisplayName            = "DisplayName";
        }

        public class RootComponents
        {
            public const string Root                = "ROOT";
            public const string Redist                = "REDIST";
            public const string Drivers             = "DRIVERS";
            public const string Base                = "BASE";
        }

        public DataTable InstallationTbl;

        private readonly bool _isRaftServer;

        /// <summary>
        /// Both initial values are always replaced in the constructor before the table is filled.
        /// </summary>
        private readonly bool _isServer = true;

        private readonly SetupOSInfo.Platform _currentPlatform = SetupOSInfo.Platform.x86;

        public InstallationTable(Constants.InstallType installType, SetupOSInfo.Platform platform)
        {
            InstallationTbl = new DataTable();

            InstallationTbl.Columns.Add(TableColumns.Id, typeof(string));
            InstallationTbl.Columns.Add(TableColumns.Need, typeof(bool));
            InstallationTbl.Columns.Add(TableColumns.Level, typeof(int));
            InstallationTbl.Columns.Add(TableColumns.ParentId, typeof(string));
            InstallationTbl.Columns.Add(TableColumns.IsDistributive, typeof(bool));
            InstallationTbl.Columns.Add(TableColumns.IsToInstall, typeof(bool));
            InstallationTbl.Columns.Add(TableColumns.IsToInstallIfOldVersion, typeof(bool));
            InstallationTbl.Columns.Add(TableColumns.DisplayName, typeof(string));

            // ServerClient and RaftServer count as server installs; Client and No do not. Only
            // RaftServer adds the launcher row to BASE.
            _isServer = installType == Constants.InstallType.ServerClient || installType == Constants.InstallType.RaftServer;
            _isRaftServer = installType == Constants.InstallType.RaftServer;
            _currentPlatform = platform;

            // This must run after the flags and platform are set, because the fill methods read
            // them.
            fillInstallationTable();
        }

        /// <summary>
        /// An alternative table holding only the BASE group and the main product. Both platform
        /// branches add the same row, and any other platform leaves just the group row.
        /// </summary>
        private void fillClientInstallationTable()
        {
            InstallationTbl.Rows.Add(RootComponents.Base, false, 0, RootComponents.Root, false, true, false);
            const int level = 1;
            const string parentId = RootComponents.Base;
            if (_currentPlatform == SetupOSInfo.Platform.x86)
            {
                InstallationTbl.Rows.Add(Program.MsiBaseProduct.Id, true, level, parentId, true, true, true, "Arkiv");
            }
            else if (_currentPlatform == SetupOSInfo.Platform.amd64)
            {
                InstallationTbl.Rows.Add(Program.MsiBaseProduct.Id, true, level, parentId, true, true, true, "Arkiv");
            }
        }

        private void fillInstallationTable()
        {
            // Group rows carry IsDistributive false, so only level-1 rows stand for an installer.
            // On a platform other than x86 or amd64 the switches add no children, and the table
            // holds three empty groups.
            InstallationTbl.Rows.Add(RootComponents.Redist, false, 0, RootComponents.Root, false, true, false);
            switch (_currentPlatform) // REDIST
            {
                case SetupOSInfo.Platform.x86:
                    fillRedist_x86(1, RootComponents.Redist);
                    break;
                case SetupOSInfo.Platform.amd64:
                    fillRedist_amd64(1, RootComponents.Redist);
                    break;
            }

            InstallationTbl.Rows.Add(RootComponents.Drivers, false, 0, RootComponents.Root, false, true, false);
            switch (_currentPlatform) // DRIVERS
            {
                case SetupOSInfo.Platform.x86:
                    fillDrivers_x86(1, RootComponents.Drivers);
                    break;
                case SetupOSInfo.Platform.amd64:
                    fillDrivers_amd64(1, RootComponents.Drivers);
                    break;
            }

            // BASE is added last, after REDIST and DRIVERS, in the table's row order.
            InstallationTbl.Rows.Add(RootComponents.Base, false, 0, RootComponents.Root, false, true, false);
            switch (_currentPlatform) // BASE
            {
                case SetupOSInfo.Platform.x86:
                    fillBase(1, RootComponents.Base);
                    break;
                case SetupOSInfo.Platform.amd64:
                    fillBase_x64(1, RootComponents.Base);
                    break;
            }
        }

        private void fillRedist_x86(int level, string parentId)
        {
            // The C++ runtimes are always needed and preselected.
            InstallationTbl.Rows.Add(Program.VcRedist2008X86.Id, true, level, parentId, true, true, false);
            InstallationTbl.Rows.Add(Program.VcRedist2010.Id, true, level, parentId, true, true, false);
            InstallationTbl.Rows.Add(Program.VcRedist2013X86.Id, true, level, parentId, true, true, false);
            InstallationTbl.Rows.Add(Program.VcRedist2017X86.Id, true, level, parentId, true, true, false);
            // For a client install (_isServer false) the database row is neither needed nor
            // preselected; for ServerClient or RaftServer it is both.
            InstallationTbl.Rows.Add(Program.Postgres.Id, _isServer, level, parentId, true, _isServer, false);
            // The PDF reader is optional (Need false) but preselected.
            InstallationTbl.Rows.Add(Program.AcrobatReader.Id, false, level, parentId, true, true, false);
        }

        private void fillRedist_amd64(int level, string parentId)
        {
            InstallationTbl.Rows.Add(Program.VcRedist2008X64.Id, true, level, parentId, true, true, false);
            InstallationTbl.Rows.Add(Program.VcRedist2010X64.Id, true, level, parentId, true, true, false);
            InstallationTbl.Rows.Add(Program.VcRedist2013X64.Id, true, level, parentId, true, true, false);
            InstallationTbl.Rows.Add(Program.VcRedist2017X64.Id, true, level, parentId, true, true, false);
            InstallationTbl.Rows.Add(Program.Postgres.Id, _isServer, level, parentId, true, _isServer, false);
            InstallationTbl.Rows.Add(Program.AcrobatReader.Id, false, level, parentId, true, true, false);
        }

        private void fillBase(int level, string parentId)
        {
            // On x86 the IP driver pack row comes before the detector pack, while fillBase_x64
            // lists them the other way round. The driver pack is optional but preselected, and
            // every BASE row has IsToInstallIfOldVersion set.
            InstallationTbl.Rows.Add(Program.IpDriverPackX86.Id, false, level, parentId, true, true, true, "Arkiv Drivers Pack");
            InstallationTbl.Rows.Add(Program.DetectorPackX86.Id, true, level, parentId, true, true, true, "Arkiv Detector Pack");
           
            InstallationTbl.Rows.Add(Program.MsiBaseProduct.Id, true, level, parentId, true, true, true, "Arkiv");
            // Only a RaftServer install gets the launcher row, which has no DisplayName.
            if (_isRaftServer) 
                InstallationTbl.Rows.Add(Program.RaftLauncherX86.Id, true, level, parentId, true, true, true);
        }

        /// <summary>
        /// Holds the same rows as fillBase, using the x64 packages.
        /// </summary>
        private void fillBase_x64(int level, string parentId)
        {
            InstallationTbl.Rows.Add(Program.DetectorPackX64.Id, true, level, parentId, true, true, true, "Arkiv Detector Pack");
            InstallationTbl.Rows.Add(Program.IpDriverPackX64.Id, false, level, parentId, true, true, true, "Arkiv Drivers Pack");

            InstallationTbl.Rows.Add(Program.MsiBaseProduct.Id, true, level, parentId, true, true, true, "Arkiv");
            if (_isRaftServer)
                InstallationTbl.Rows.Add(Program.RaftLauncherX64.Id, true, level, parentId, true, true, true);
        }

        private void fillDrivers_x86(int level, string parentId)
        {
            // The dongle driver is optional and is preselected only for server installs; for
            // example, Client gives Need false and IsToInstall false.
            InstallationTbl.Rows.Add(Program.GuardantX86.Id, false, level, parentId, true, _isServer, false);
        }

        private void fillDrivers_amd64(int level, string parentId)
        {
            InstallationTbl.Rows.Add(Program.GuardantX64.Id, false, level, parentId, true, _isServer, false);
        }
    } //InstallationTable
}
