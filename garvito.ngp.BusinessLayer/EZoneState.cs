/*
 * Zone arming states, with some names that share one value.
 */
namespace garvito.ngp.BusinessLayer
{
	public enum EZoneState
	{
		EZS_Disarm,
		EZS_Arm,
		EZS_ArmPrivate,
		ArmForced = EZS_Arm,
		Reset = EZS_Disarm,
		/// <summary>
		/// Counts on from Reset (0), so Inactive equals EZS_Arm (1).
		/// </summary>
		Inactive,
		Observed,
		Recording
	}
}
