/*
 * Contract that runs one ticket operation, reporting success by its result and exposing error and
 * output text.
 */
namespace garvito.ngp.Common.Backup
{
    public interface ITicketOfflineProcessor
    {
        bool Exec();
        string Error { get; }
        string Output { get; }
    }
}
