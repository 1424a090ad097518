namespace garvito.ngp.BusinessLayer.Archive
{
	public enum ArchiveState
	{
		Write,
		Offline
	}

	public enum ArchiveWriteMode
	{
		OnDemand,
		Permanent
	}

	public enum EImportProgressStatus
	{
		InProgress,
		Finished,
		FinishedByTimeout,
		FinishedWithError,
		FinishedWithNoData
	}

	public enum EOfflineAnalyticsState
	{
		Started,
		StoppedByUserRequest,
		StoppedWithError,
		StoppedWithErrorNotReady,
		StoppedWithErrorWrongTimeRange
	}


	public enum EStorageType
	{
		Block,
		Object
	}
}
