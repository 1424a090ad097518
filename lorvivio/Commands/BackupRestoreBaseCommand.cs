/*
 * Shared run sequence for backup and restore commands. It fills in a missing host from the
 * provider, lets the subclass check its parameters, and gets the processor factory from the
 * provider's root. It then asks the subclass for a processor and runs it. A failure at any step
 * comes back as an error result rather than an exception.
 */
using System;
using garvito.ngp.Common.Backup;
using garvito.ngp.Common.Logging;
using lorvivio.Interfaces;

namespace lorvivio.Commands
{
    public abstract class BackupRestoreBaseCommand<T> : ICommand where T : BackupParameters
    {
        protected abstract IConfigProcessor GetProcessor();
        protected abstract CommandResult CheckParameters();

        /// <summary>
        /// This is only set inside Execute, just before GetProcessor is called, so a subclass's
        /// GetProcessor sees null if it is called any other way.
        /// </summary>
        protected IBackupRestoreProcessorFactory Factory { get; set; }
        protected T Parameters { get; set; }

        protected BackupRestoreBaseCommand(T parameters)
        {
            Parameters = parameters;
        }

        public CommandResult Execute(IBusinessLayerProvider blProvider)
        {
            if (string.IsNullOrEmpty(Parameters.Host))
            {
                Parameters.Host = blProvider.CurrentHost;
            }

            // The check runs after the host default has been applied, so subclasses see the
            // filled-in host.
            var commandResult = CheckParameters();
            if (commandResult != null)
            {
                return commandResult;
            }

            Factory = blProvider.Root as IBackupRestoreProcessorFactory;
            if (Factory == null)
            {
                return new CommandResult(ECommandResult.Error, "Can't get backup manager factory");
            }

            var processor = GetProcessor();
            if (processor == null)
            {
                return new CommandResult(ECommandResult.Error, "Can't get backup manager");
            }

            try
            {
                processor.DoWork();
            }
            catch (Exception ex)
            {
                // The full exception goes only to the log; the returned message names just the
                // concrete command type.
                var customMessage = string.Format("Error occured wile do <{0}> command", GetType().Name);
                Log.Error(ex, customMessage);
                return new CommandResult(ECommandResult.Error, customMessage);
            }
            return new CommandResult(ECommandResult.Success);
        }
    }
}
