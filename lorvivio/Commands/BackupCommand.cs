/*
 * Backup command. It gives the base class a backup processor built from its parameters, and it
 * stops the run with an error result when no target file is named.
 */
using garvito.ngp.Common.Backup;
using lorvivio.Interfaces;

namespace lorvivio.Commands
{
    class BackupCommand : BackupRestoreBaseCommand<BackupParameters>
    {
        public BackupCommand(BackupParameters parameters)
            : base(parameters)
        { }

        protected override IConfigProcessor GetProcessor()
        {
            return Factory.CreateBackupProcessor(Parameters);
        }

        protected override CommandResult CheckParameters()
        {
            if (string.IsNullOrEmpty(Parameters.File))
            {
                return new CommandResult(ECommandResult.Error, "Expecting parameter 'File'");
            }
            // Null means the check passed, and the base class goes on to get and run the
            // processor.
            return null;
        }
    }
}
