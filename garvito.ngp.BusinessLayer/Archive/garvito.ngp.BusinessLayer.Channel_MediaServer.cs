namespace garvito.ngp.BusinessLayer.Archive
{
#if false // a repeat of ArchiveState; the build uses the fuller one in ArchiveState.cs
	public enum ArchiveState
	{
		Write,
		Offline
	}
#endif

	public enum ArchiveWriteMode
	{
		OnDemand,
		Permanent,
		AllData,
		Controllable,
		MIRROR,
		Normal,
		OffDemand,
		Permanently,
		REAL_TIME,
		Temporarily,
		PermanentWrite = Permanent
	}

	public enum EImportProgressStatus
	{
		InProgress,
		Finished,
		FinishedByTimeout,
		FinishedWithError,
		FinishedWithNoData,
		ERROR_FINISHED_WITH_NO_DATA,
		ERROR_TIMEOUT,
		ERROR_WITH_EXCEPTION,
		FINISHED,
		InternalError,
		NoData,
		Success,
		TimeoutError
	}

	public enum EOfflineAnalyticsState
	{
		Started,
		StoppedByUserRequest,
		StoppedWithError,
		StoppedWithErrorNotReady,
		StoppedWithErrorWrongTimeRange,
		AsRecorded,
		Failed,
		InProgress,
		STARTED,
		STOPPED_WITH_ERROR,
		STOPPED_WITH_ERROR_SOURCE_NOT_READY,
		STOPPED_WITH_ERROR_WRONG_TIME_RANGE,
		STOP_BY_USER,
		Stopped,
		Success
	}


	public enum EStorageType
	{
		Block,
		Object,
		FlashWriteless,
		Other
	}
}
