/*
 * Enums for detector event details: direction, headlight status and vehicle class, each starting
 * at zero with an unknown or undefined member.
 */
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
		Disabled,
		HS_UNDEFINED = Undefined
	}

	public enum EVehicleClass
	{
		VehicleClassUnknown,
		Car,
		Truck,
		Bus,
		Motorcycle,
		LightCommercialVehicle,
		VC_UNDEFINED = VehicleClassUnknown
	}
}
