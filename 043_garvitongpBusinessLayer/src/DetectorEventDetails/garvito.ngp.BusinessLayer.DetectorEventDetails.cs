namespace garvito.ngp.BusinessLayer.DetectorEventDetails
{
	public enum EDirection
	{
		Unknown,
		Incoming,
		Outgoing
	}

	public enum EHeadlightsStatus
	{
		Undefined,
		Enabled,
		Disabled
	}

	public enum EVehicleClass
	{
		VehicleClassUnknown,
		Car,
		Truck,
		Bus,
		Motorcycle,
		LightCommercialVehicle
	}
}
