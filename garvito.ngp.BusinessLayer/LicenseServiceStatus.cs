/*
 * Members are numbered implicitly from Unknown = 0, so OK is 1 and TamperedKey is 21. A default
 * value is Unknown.
 */
namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Represents a license service status.
	/// </summary>
	public enum LicenseServiceStatus
	{
		Unknown = 0,
		OK,
		NoKey,
		InvalidKey,
		MismatchingKey,
		Expired,
		DemoInactive,
		DemoExpired,
		DemoActive,
		Unavailable,
		ExpiredKey,
		Follower,
		HostLock,
		Independent,
		Leader,
		LeaderNop,
		LicenseExpired,
		NoLicensePresent,
		Shutdown,
		Succeeded,
		Supervisor,
		TamperedKey
	}
}
