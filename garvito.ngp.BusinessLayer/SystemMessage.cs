/*
 * Models the system message log. SystemEventType names what happened, SystemEventParameterType
 * keys the string parameters attached to a message, and SystemMessageSeverity grades it. A
 * SystemMessageFilter narrows a query by optional dates, severity and event types. An
 * ISystemMessageEnumerator hands back the matching ISystemMessage records one portion at a time.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Members use implicit numbering, so inserting or reordering a member shifts the numeric value
	/// of every later member, which matters wherever values are stored or compared as integers.
	/// </summary>
	public enum SystemEventType
	{
		/// <summary>
		/// The first nine members follow EEquipmentState from Connected through
		/// IpintInternalFailure in the same order. They start at 0, whereas EEquipmentState starts
		/// with Unknown, so matching values differ by one; for example, IpDeviceConnected is 0 but
		/// Connected is 1.
		/// </summary>
		IpDeviceConnected,
		IpDeviceDisconnected,
		IpDeviceSignalRestored,
		IpDeviceSignalLost,
		IpDeviceAuthorizationFailed,
		IpDeviceAcceptSettingsFailure,
		IpDeviceRebooted,
		IpDeviceNetworkFailure,
		IpDeviceInternalFailure,

		DetectorActivated,
		DetectorDeactivated,
		DetectorWorked,

		ChangeAlertStateCanNotExecuted,
		RuleActivated,
		RuleDeactivated,
		RuleCanNotExecuted,
		CameraRecordActivated,
		CameraRecordDeactivated,
		RelayActivated,
		RelayDeactivated,
		SmsNotificationHappend,
		EmailNotificationHappend,
		VoiceNotificationActivated,
		VoiceNotificationDeactivated,
		PtzPresetMoved,
		PtzManualMoved,
		MovementToPresetCanNotExecuted,
		ExportFormArchiveActivated,
		ExportFormArchiveDeactivated,
		ExportFormArchiveCanNotExecuted,
		UserAlertDetected,
		RuleAlertDetected,
		AlertState,
		UserCommentInserted,

        StorageVolumeError,
		AAExecutionBegin,
		AAExecutionEnd,
		AAExecutionSkipped,
		AddCommentVMDA,
		AlertChangeState,
		AlertRaise,
		AlertRaiseOnRequest,
		AviPlayerStateChangeOffLine,
		AviPlayerStateChangeOnLine,
		BL_AttachedActiveStateEvent,
		BL_AttachedActiveStateEventReset,
		BL_AttachedAlertState,
		BL_AttachedCellularConnected,
		BL_CameraDetectorMotion,
		BL_CameraDetectorMotionReset,
		BL_CameraDetectorNoMotion,
		BL_CommonDeviceActivationEvent,
		BL_CommonDeviceConnected,
		BL_CommonDeviceConnecting,
		BL_CommonDeviceFrozen,
		BL_CommonDeviceInitializing,
		BL_CommonDeviceNotActive,
		BL_CommonDeviceNotConnected,
		BL_CommonDeviceNotInitialized,
		BL_CommonDeviceReconnect,
		BL_CommonDeviceUnknown,
		BL_CommonDeviceWaitingForInitialization,
		BL_PtzMessage,
		BL_PtzStateChanged,
		BL_RelayDeactivated,
		BL_RelayStarted,
		DetectorAlertAggregated,
		DetectorAlertDetectorOff,
		DetectorAlertDetectorOn,
		FileError,
		IpDeviceStateFullOperative,
		IpDeviceStateFullOperativeOther,
		IpDeviceStateNotOperative,
		IpDeviceStatePartiallyOperative1,
		IpDeviceStatePartiallyOperative2,
		IpDeviceStatePartiallyOperative3,
		IpDeviceStatePartiallyOperative4,
		IpDeviceStatePartiallyOperative5,
		IpDeviceStatePartiallyOperative6,
		NL_AlarmPeriodFinished,
		NL_ExecuteActionFinished,
		NL_ExecuteActionStarted,
		NL_ExecuteMessageAction,
		NL_MailSent,
		NL_NewDetectorDetection,
		NL_UserComment,
		NotificationServiceMail,
		NotificationServiceSms,
		PTZFailureChangeState,
		PTZOperativeChangeState,
		PTZStatusChangeState,
		RelayStateChangeOffLine,
		RelayStateChangeOnLine,
		StorageStateChangeOffLine,
		StorageStateChangeOnLine
	}

    /// <summary>
    /// These are the keys for ISystemMessage.EventParameters, and every value is a string whatever
    /// its key, so ids, numbers and times arrive as text.
    /// </summary>
    public enum SystemEventParameterType
	{
		ObjectId,
		ObjectFriendlyName,
		DetectorFrendlyName,
		DetectorEngineId,
		DetectorId,
		DetectorIndex,
		StorageId,
		VolumeId,
		ArchiveFrendlyName,
		AlertInitiatorId,
		AlertChangedBy,
		CameraId,
		StorageSourceMimetype,
		Recipient,
		ResolutionType,
		RuleActionType,
		AlertState,
		PresetNumber,
		PresetFrendlyName,
		DeviceType,
		DeviceName,
		Comment,
		CommentBeginsAt,
        IpDeviceStream,
		AAType,
		AccessPointId,
		AlertComment,
		AlertSeverity,
		DetectorType,
		EventTime,
		NotificationMsgRecipient,
		OriginId,
		StreamMime,
		UnitName,
		UserId,
		VolumeName
	}

    /// <summary>
    /// Stream kinds of an IP device, numbered implicitly; Video is 0 and so is the default.
    /// </summary>
    public enum IpDeviceStream
    {
        // Видеопоток
        Video,

        // Аудиопоток
        Audio,

        // Лучевой датчик
        Ray,

        // Управление реле
        Relay, 

        Unknown,
        Audio1,
        Audio2,
        JpegStream,
        PrimaryStream,
    }

    /// <summary>
    /// Info (1) and INFO (4) are separate members with different values, so lookups by name must
    /// match case exactly.
    /// </summary>
    public enum SystemMessageSeverity
	{
		Debug,
		Info,
		Alert,
		Error,
		INFO,
		MAJOR,
		MINOR,
		WARNING
	}

	/// <summary>
	/// The nullable dates and severity let a criterion stay unset, and a default instance has every
	/// field null.
	/// </summary>
	public struct SystemMessageFilter
	{
		public DateTime? BeginDate;
		public DateTime? EndDate;
		public SystemMessageSeverity? Severity;
		public IEnumerable<SystemEventType> SystemEventTypes;
	}

	public interface ISystemMessageEnumerator : IDisposable
	{
		/// <summary>
		/// Each call returns another batch of messages, and the enumerator is IDisposable, so
		/// readers should dispose it once they finish.
		/// </summary>
		IEnumerable<ISystemMessage> GetNextPortion();
	}

	public interface ISystemMessage
	{
		DateTime Date { get; }
		SystemMessageSeverity Severity { get; }
		SystemEventType EventType { get; }
		/// <summary>
		/// Parameters are a sequence of pairs rather than a dictionary, so the type allows the same
		/// key to appear more than once.
		/// </summary>
		IEnumerable<KeyValuePair<SystemEventParameterType, string>> EventParameters { get; }
	}
}
