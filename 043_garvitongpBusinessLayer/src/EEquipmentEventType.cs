namespace garvito.ngp.BusinessLayer
{
	public enum EEquipmentEventType
	{
		Unknown = 0,
		Connected,
		Disconnected,
		SignalRestored,
		SignalLost,
		AuthorizationFailed,
		AcceptSettingsFailure,
		Rebooted,
		NetworkFailure,
		IpintInternalFailure,
		ConnectionError,
		SerialNumberValidationFailed,
		DeviceConfigurationChanged,
		AllConsumersDisconnected,
		NotEnoughBandwidth,
	}
}
