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
		EET_StreamControl,
		EET_StateControl,
		EET_ActiveDirection,
		EET_Angle,
		EET_Channelization,
		EET_FlowC,
		EET_FlowV,
		EET_Occupancy,
		EET_Range,
		EET_Rate,
		EET_RecognizedVehicle,
		EET_Speed,
		EET_Strategy
	}
}
