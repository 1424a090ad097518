using System.Runtime.InteropServices;

namespace garvito.ngp.BusinessLayer
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct FrameInfo
	{
		public ulong frameTime;
		public float left;															// [0..1]
		public float top;															// [0..1]
		public float right;															// [0..1]
		public float bottom;														// [0..1]
	}

	// Result of Authentication attempt
	public enum AuthAccessCode
	{
		Granted,				// Access granted
		Forbidden,				// Access denied
		InvalidParamsError,		// Access denied. Due to invalid params
		UnknownError			// Access denied. Due to server error (critical)
	}

	public enum AdditionalAuthFlags
	{
		Ok,						// Ok. Access granted
		Blocked,				// Partial access only. Account has to be blocked with message from server
		MustChangeCredentials,	// Partial access only. Account has to comply new password restrictions policy
		PasswordExpired, // Partial access only. Account has to change password due to password retention restrictions
		PasswordMustBeChanged,
		UserLocked
	}
}
