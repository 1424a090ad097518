namespace garvito.ngp.BusinessLayer
{
    /// <summary>
	/// Represents a reason of license validity check failing.
	/// </summary>
	public enum LicenseFailedReason
	{
        Invalid,
		LeaseExpired,
		NotFound,
		OutOfRange,
		Mismatch,
		Other,
        Unknown,
        FeatureIsNotAvailable,
        LicenseExpireSoon,
        LicensesSpent,
        NodeIsNotLeader,
        StartingUp,
        Undefined,
        UnknownError,
        Unlicensed
	}
}
