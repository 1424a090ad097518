/*
 * Restores backups for the chosen servers, then moves to a result page. JSON backups need a
 * connected business layer: each host is restored from its own .json file in the chosen folder
 * through a restore processor. The saved UI configuration file, config.xml and *.exe.config files
 * are then copied back out of that folder. Other backups dispose the facade and run ngpsh with a
 * backup restore command for the folder and a comma-separated server list. Moving on becomes
 * possible only after the page reports a path and at least one server.
 */
using System.IO;
using System.Linq;
using DRAREREX.Application.BackupTool.Contracts;
using DRAREREX.Application.BackupTool.Factory;
using DRAREREX.Application.BackupTool.Pages;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.Utility.DependencyInjector;
using garvito.ngp.Common.Backup;
using System;

namespace DRAREREX.Application.BackupTool.States
{
    public class RestoreState : AbstractState<RestorePage>
    {
        IBackupBusinessLayerFacade _businessLayerFacade;

        public RestoreState(RestorePage page, IState previousState, StatesFactory statesFactory, IBackupBusinessLayerFacade bl)
            : base(page, previousState, statesFactory)
        {
            _businessLayerFacade = bl;
            // Starts disabled; page_PageUpdated checks the condition again each time the page
            // raises PageUpdated.
            SetNextStateAvailability(false);
            page.PageUpdated += page_PageUpdated;
        }

        public override IState GetNextState()
        {
            var isJSON = TypedPage.IsJSON;
            var path = TypedPage.Path;
            var servers = TypedPage.Servers;
            string error = DoAsync(() => doRestore(path, servers, isJSON), StringResources.BackupTool_Restore_InProgress);

            return StatesFactory.GetOperationResultState(StringResources.BackupTool_Restore_PageDescription,
                                                         String.IsNullOrWhiteSpace(error)
                                                             ? StringResources.BackupTool_Restore_OperationResult_Ok
                                                             : StringResources.BackupTool_Restore_OperationResult_Failed + "\n\n\n" + error);
        }

        private string doRestore(string path, System.Collections.Generic.IList<string> servers, bool isJSON)
        {
            if(isJSON)
            {
                if(_businessLayerFacade==null)
                {
                    // This text is returned as the error, so the result page shows it as a failed
                    // restore.
                    return "Connect to domain to restore .json backup files";
                }
                var processorFactory = _businessLayerFacade.Root as IBackupRestoreProcessorFactory;
                var error = string.Empty;

                if (processorFactory != null)
                {
                    foreach (var host in servers)
                    {
                        // For path D:\bk and host srv1, the file read is D:\bk\srv1.json.
                        var fileName = Path.Combine(path, host + ".json");
                        // Local and shared data are restored with the DeleteLocal and DeleteShared
                        // flags also set.
                        var hostError = processorFactory.CreateRestoreProcessor(new RestoreParameters
                                                                        {
                                                                            File = fileName,
                                                                            Host = host,
                                                                            WorkLocal = true,
                                                                            WorkShared = true,
                                                                            DeleteLocal = true,
                                                                            DeleteShared = true
                                                                        }).DoWork();
                        if (!string.IsNullOrWhiteSpace(hostError))
                        {
                            // Errors are joined with a line break only between them, so a and b
                            // give "a\nb".
                            error += (error == string.Empty ? string.Empty : "\n") + hostError;
                        }
                    }
                }

                var cfgFileName = ServiceLocator.GetInstance<DRAREREX.Framework.UI.Utility.ConfigurationStorage>().FileName;
                // These copies take files from the backup folder back to the configuration file's
                // own folder and to the working directory, in the reverse direction of the copies
                // made during backup.
                FileTransfer.CopyFile(Path.GetFileName(cfgFileName), path, Path.GetDirectoryName(cfgFileName));
                FileTransfer.CopyFile("config.xml", path, Directory.GetCurrentDirectory());
                FileTransfer.CopyFiles(path, Directory.GetCurrentDirectory(), "*.exe.config");
                return error;
            }
            else
            {
                if (_businessLayerFacade != null)
                {
                    _businessLayerFacade.Dispose();
                }

                var serversList = string.Empty;
                // For servers a and b the list becomes "a,b". Backslashes in the path become
                // forward slashes, so C:\bk is passed as C:/bk.
                servers.ForEach(o => serversList += serversList == string.Empty ? o : "," + o);
                return RunCommand("ngpsh", 
                                  string.Format(@"-ORBInitRef NameService=corbaloc:{0}/NameService --command backup restore ""{1}"" {2}", 
                                      _businessLayerFacade.Url, 
                                      path.Replace("\\","/"),
                                      serversList), true);
            }
        }

        void page_PageUpdated(object o, EventArgs e)
        {
            SetNextStateAvailability(TypedPage.Path != string.Empty && TypedPage.Servers.Any());
        }
    }
}
