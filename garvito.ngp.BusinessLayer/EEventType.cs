/*
 * Names the kinds of events the business layer tells apart, from detector events to camera arm
 * state changes.
 */
namespace garvito.ngp.BusinessLayer
{
	public enum EEventType
	{
		ET_DetectorEvent,
		ET_StateControlStateChangeEvent,
		ET_IpDeviceStateChangedEvent,
		ET_MacroEvent,
		ET_StorageVolumeHealth,
		ET_StorageRecordState,
		ET_NotificationExternal,
		ET_PTZEvent,
		ET_Bookmark,
		ET_Alert,
		ET_AlertState,
		ET_CameraArmStateEvent
	}
}
