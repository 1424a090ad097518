/*
 * Wraps network failures with an inner exception. IsNetworkConnectionProblem returns true only for
 * a CORBA COMM_FAILURE whose Minor equals 209, and false for anything else, including null.
 */
using System;

namespace garvito.ngp.Common
{
	public class NetworkConnectionException : Exception
	{
		public NetworkConnectionException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public static bool IsNetworkConnectionProblem(Exception e)
		{
			// Network problem, server stopped
			const int COMPLETED_NO = 209;
			var ce = e as omg.org.CORBA.COMM_FAILURE;
			if (ce != null && ce.Minor == COMPLETED_NO)
				return true;

			return false;
		}
	}

}
