/*
 * Three levels of availability for MomentQuest, from not allowed to force allowed.
 */
namespace DRAREREX.Application.LicenseTool.Contracts
{
	public enum MomentQuestAvailability
	{
		NotAllowed,
		Allowed,
		ForceAllowed
	}
}
