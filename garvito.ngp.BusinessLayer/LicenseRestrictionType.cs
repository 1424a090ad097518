namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Represents a enumeration of supported restriction types.
	/// </summary>
	public enum LicenseRestrictionType
	{
		LR_Global,
		LR_Local
	}
}
