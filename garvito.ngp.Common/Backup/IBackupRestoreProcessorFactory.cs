/*
 * Builds the backup, restore and offline ticket processors from their parameter bags; restore
 * parameters also carry every backup option.
 */
namespace garvito.ngp.Common.Backup
{
    public interface IBackupRestoreProcessorFactory
    {
        IBackupProcessor CreateBackupProcessor(BackupParameters backupParameters);
        IRestoreProcessor CreateRestoreProcessor(RestoreParameters parameters);
        ITicketOfflineProcessor CreateTicketOfflineProcessor(TicketParameters parameters);
    }
}
