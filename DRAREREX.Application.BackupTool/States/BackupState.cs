/*
 * Backs up the chosen servers into a new timestamped folder under the page's path, then moves to a
 * result page. GetNextState runs the work through DoAsync with an in-progress text. doBackup asks
 * the business layer root for a backup processor for each host and collects their error texts. It
 * then copies the UI configuration file, config.xml and every *.exe.config in the working
 * directory into the same folder. A thrown exception becomes its message, so the result page shows
 * either OK or the failure text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DRAREREX.Application.BackupTool.Contracts;
using DRAREREX.Application.BackupTool.Factory;
using DRAREREX.Application.BackupTool.Pages;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.Utility.DependencyInjector;
using garvito.ngp.Common.Backup;


namespace DRAREREX.Application.BackupTool.States
{
    public class BackupState : AbstractState<BackupPage>
    {
        IBackupBusinessLayerFacade _businessLayerFacade;

        public BackupState(BackupPage page, IState previousState, StatesFactory statesFactory, IBackupBusinessLayerFacade bl)
            : base(page, previousState, statesFactory)
        {
            _businessLayerFacade = bl;
            // Moving on is always allowed here; the page's path and server list are read only when
            // GetNextState runs.
            SetNextStateAvailability(true);
        }

        public override IState GetNextState()
        {
            return processStartBackup();
        }

        private IState processStartBackup()
        {
            // Path and servers are read from the page before DoAsync, so the delegate works on
            // these local values.
            string path = TypedPage.Path;
            var servers = TypedPage.Servers;
            string error = DoAsync(() =>
                                   {
                                       try
                                       {
                                           return doBackup(path, servers);
                                       }
                                       catch (Exception ex)
                                       {
                                           // A thrown exception is not passed on; its message
                                           // becomes the error text, so the user still reaches the
                                           // result page.
                                           return ex.Message;
                                       }
                                   }, StringResources.BackupTool_Backup_InProgress);

            // An empty or whitespace-only error means success; otherwise the failed text, three
            // line breaks and the collected errors are shown.
            return StatesFactory.GetOperationResultState(StringResources.BackupTool_Backup_PageDescription,
                                                         String.IsNullOrWhiteSpace(error)
                                                             ? StringResources.BackupTool_Backup_OperationResult_Ok
                                                             : StringResources.BackupTool_Backup_OperationResult_Failed + "\n\n\n" + error);
        }

        private string doBackup(string path, IEnumerable<string> servers)
        {
            Directory.CreateDirectory(path);
            // Each run gets its own subfolder, named from local time as a four-digit year, month
            // and day, a literal T, then hours, minutes and seconds in 24-hour form. The base
            // folder is created first, and CreateDirectory does nothing if a folder already
            // exists.
            path = Path.Combine(path, System.DateTime.Now.ToString("yyyyMMddTHHmmss"));
            Directory.CreateDirectory(path);
            var processorFactory = _businessLayerFacade.Root as IBackupRestoreProcessorFactory;
            var error = string.Empty;

            // If the root is not a processor factory, no host is backed up, yet the configuration
            // files are still copied and an empty error is returned, which the result page shows
            // as success.
            if (processorFactory != null)
            {
                foreach (var host in servers)
                {
                    var hostError = processorFactory.CreateBackupProcessor(new BackupParameters
                                                                   {
                                                                       File = path,
                                                                       Host = host,
                                                                       WorkLocal = true,
                                                                       WorkShared = true,
                                                                       WorkLicense = true,
                                                                       WorkTickets = true,
                                                                       WorkVersionInfo = true
                                                                   }).DoWork();
                    // Every non-blank host error is followed by a line break, so host errors a and
                    // b give "a\nb\n".
                    if (!String.IsNullOrWhiteSpace(hostError))
                        error += hostError + "\n";
                }
            }

            
            FileTransfer.CopyFile(ServiceLocator.GetInstance<DRAREREX.Framework.UI.Utility.ConfigurationStorage>().FileName, path);
            FileTransfer.CopyFile("config.xml", Directory.GetCurrentDirectory(), path);
            FileTransfer.CopyFiles(Directory.GetCurrentDirectory(), path, "*.exe.config");

            return error;
        }
    }
}
