/*
 * Renames the local server by moving its tickets under the new node name. doRename backs up the
 * old host's shared data and tickets into a temporary JSON file and rewrites the node name inside
 * it. It then stops the service, replaces the old name in the service options kept in the
 * registry, and restarts the service. Once the service is running, it restores the edited tickets
 * under the new host. GetNextState runs this through DoAsync, shows an OK or failed status on the
 * result page, and the temporary file is removed in every case.
 */
using System;
using System.IO;
using System.Linq;
using DRAREREX.Application.BackupTool.Contracts;
using DRAREREX.Application.BackupTool.Factory;
using DRAREREX.Application.BackupTool.Pages;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.Utility.DependencyInjector;
using Newtonsoft.Json.Linq;
using garvito.ngp.BusinessLayer;
using garvito.ngp.Common.Backup;
using IState = DRAREREX.Application.BackupTool.Contracts.IState;


namespace DRAREREX.Application.BackupTool.States
{
    public class RenameServerState : AbstractState<RenameServerPage>
    {
        IBackupBusinessLayerFacade _bl;

        public RenameServerState(RenameServerPage page, IState previousState, StatesFactory statesFactory, IBackupBusinessLayerFacade bl)
            : base(page, previousState, statesFactory)
        {
            // Moving on is enabled only if the page already holds a non-empty new name at
            // construction. GetNextState still checks for a null or empty name and stays on this
            // state if there is none.
            SetNextStateAvailability(page.NewServerName != string.Empty);
            Description = StringResources.BackupTool_RenameServerLabel;
            _bl = bl;
        }

        public override IState GetNextState()
        {
            if (string.IsNullOrEmpty(TypedPage.NewServerName))
            {
                return this;
            }

            var oldName = TypedPage.CurrentServerName;
            var newName = TypedPage.NewServerName;
            var ok = DoAsync(() => doRename(oldName, newName), StringResources.BackupTool_Rename_InProgress);
            var state = StatesFactory.GetOperationResultState();
            state.SetStatus(ok ? StringResources.BackupTool_RenameServerStatusOk : StringResources.BackupTool_RenameServerStatusFailed, StringResources.BackupTool_RenameServerResultHeader);
            return state;
        }

        private bool doRename(string oldName, string newName)
        {
            // GetTempFileName creates an empty file and returns its path; the outer finally
            // deletes it whatever happens.
            var tempFile = System.IO.Path.GetTempFileName();

            try
            {
                // Tickets are saved before the service is stopped, and the saved file is edited so
                // that the later restore puts them under the new name.
                backupTickets(oldName, tempFile);
                replaceNodeNameInTickets(oldName, newName, tempFile);

                var ngpService = SimpleServiceController.Ngp;
                ngpService.StopAndWait();

                try
                {
                    // String.Replace swaps every case-sensitive occurrence of the old name in the
                    // options text.
                    RegistryHelper.SetNGPNTServiceOpts(RegistryHelper.GetNGPNTServiceOpts().Replace(oldName, newName));
                }
                finally
                {
                    // Starting the service in finally brings it back up even if reading or writing
                    // the registry throws.
                    ngpService.Start();
                }

                if (ngpService.IsWaitForRunning())
                {
                    restoreTickets(newName, tempFile);
                }
                else
                {
                    // If the service does not reach the running state, the tickets are not
                    // restored and the user is warned, yet the method still returns true.
                    LocalizedMessageBox.Show(TypedPage, StringResources.BackupTool_RenameNotComplete, StringResources.Global_WarningCaption);
                }

                return true;
            }
            catch (Exception e)
            {
                // Any failure, whether in the backup, the JSON edit, service control or the
                // restore, is logged and reported as false.
                Log.Error(e, "Local server rename failed.");
                return false;
            }
            finally
            {
                try
                {
                    File.Delete(tempFile);
                }
                catch
                {
                }
            }
        }

        private void backupTickets(string oldName, string filename)
        {
            _bl.Root.As<IBackupRestoreProcessorFactory>()
               .CreateBackupProcessor(new BackupParameters
                                          {
                                              File = filename,
                                              Host = oldName,
                                              WorkLocal = false,
                                              WorkShared = true,
                                              WorkLicense = false,
                                              WorkTickets = true,
                                              WorkVersionInfo = false
                                          }).DoWork();
        }

        private static void replaceNodeNameInTickets(string oldName, string newName, string filename)
        {
            var json = JObject.Parse(File.ReadAllText(filename));

            // Only the first ticket whose Node equals the old name, ignoring case, is changed. For
            // old name SRV1, a ticket with Node srv1 matches and takes the new name.
            var ticket = json["Tickets"].FirstOrDefault(t => oldName.Equals((string)t["Node"], StringComparison.OrdinalIgnoreCase));

            if (ticket != null)
            {
                ticket["Node"] = newName;
            }

            // The document is written back whether or not a ticket matched.
            File.WriteAllText(filename, json.ToString());
        }

        private void restoreTickets(string newName, string filename)
        {
            _bl.Root.As<IBackupRestoreProcessorFactory>()
               .CreateRestoreProcessor(new RestoreParameters
                                           {
                                               File = filename,
                                               Host = newName,
                                               WorkLocal = false,
                                               WorkShared = true,
                                               WorkLicense = false,
                                               WorkTickets = true,
                                               WorkVersionInfo = false
                                           }).DoWork();

        }
    }
}
