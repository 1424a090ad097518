using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer
{
	public enum SystemEventType
	{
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

        StorageVolumeError
	}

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
	}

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

        Unknown
    }

    public enum SystemMessageSeverity
	{
		Debug,
		Info,
		Alert,
		Error
	}

	public struct SystemMessageFilter
	{
		public DateTime? BeginDate;
		public DateTime? EndDate;
		public SystemMessageSeverity? Severity;
		public IEnumerable<SystemEventType> SystemEventTypes;
	}

	public interface ISystemMessageEnumerator : IDisposable
	{
		IEnumerable<ISystemMessage> GetNextPortion();
	}

	public interface ISystemMessage
	{
		DateTime Date { get; }
		SystemMessageSeverity Severity { get; }
		SystemEventType EventType { get; }
		IEnumerable<KeyValuePair<SystemEventParameterType, string>> EventParameters { get; }
	}
}
