/*
 * Lists the kinds of action: loading, saving or deleting activation keys, entry and activation
 * modes, and renaming or excluding the domain.
 */
namespace DRAREREX.Application.LicenseTool.Contracts
{
	public enum TypeOfAction
	{
		LoadActivationKey,
		SerialNumberEnterMode,
		StartActivationMode,
		StartUpgradeActivationMode,
		SmartUpgradeActivationMode,
		DeleteActivationKey,
		SaveActivationKey,
		RenameDomain,
		ExcludeFromDomain,
	}
}
