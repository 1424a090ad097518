namespace lorvivio.Utility
{
    public enum EImportState
    {
        Pending,
        Started,
        Finished,
        StoppedByUserRequest,
        StoppedWithError,
        StoppedWithErrorWrongTimeRange,
        StoppedWithErrorNotReady,
        StoppedWithErrorBuffer,
        StoppedWithErrorTimeout,
        StoppedWithErrorNoData
    }
}
