/*
 * Restore command. The base class runs it with a restore processor from the factory, after
 * checking that a file was named and exists on disk.
 */
using garvito.ngp.Common.Backup;
using lorvivio.Interfaces;
using System.IO;

namespace lorvivio.Commands
{
    public class RestoreCommand : BackupRestoreBaseCommand<RestoreParameters>
    {
        public RestoreCommand(RestoreParameters parameters)
            : base(parameters)
        { }

        protected override IConfigProcessor GetProcessor()
        {
            return Factory.CreateRestoreProcessor(Parameters);
        }

        protected override CommandResult CheckParameters()
        {
            if (string.IsNullOrEmpty(Parameters.File))
            {
                return new CommandResult(ECommandResult.Error, "Expecting parameter 'File'");
            }
            // This existence check runs locally, before any factory or processor is obtained, so a
            // missing file fails early with its path in the message.
            if (!File.Exists(Parameters.File))
            {
                return new CommandResult(ECommandResult.Error, string.Format("File '{0}' dosn't exist", Parameters.File));
            }
            return null;
        }
    }
}
