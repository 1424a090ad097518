namespace garvito.ngp.Common.Backup
{
    public interface IBackupProcessor : IConfigProcessor
    {
    }

    public interface IRestoreProcessor : IConfigProcessor
    {
    }
}
