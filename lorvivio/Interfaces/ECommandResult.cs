/*
 * Outcomes a command can report; Success is the default value 0.
 */
namespace lorvivio.Interfaces
{
    public enum ECommandResult
    {
        Success,
        Finished,
        UnknownCommand,
        Error,
        CriticalError,
        AuthenticationError,
        DuplicateImportJobError,
        NotFoundError
    }
}
