/*
 * Import job states: Pending (0), Started, two finished states, and several stop reasons that
 * follow them.
 */
namespace lorvivio.Utility
{
    public enum EImportState
    {
        Pending,
        Started,
        Finished,
        FinishedEmpty,
        StoppedByUserRequest,
        StoppedWithError,
        StoppedWithErrorWrongTimeRange,
        StoppedWithErrorNotReady,
        StoppedWithErrorBuffer,
        StoppedWithErrorTimeout,
        StoppedWithErrorNoData
    }
}
