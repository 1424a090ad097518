/*
 * Exception hierarchy rooted at GlobalException, so callers can catch that one type for every
 * error below it. Some subclasses build their message from a fixed prefix plus the argument,
 * others pass the argument as the whole message, and several carry no message at all.
 * SystemErrorCode turns a Win32 error code into the system's description text.
 */
using System;
using System.ComponentModel;

namespace garvito.ngp.BusinessLayer.Global
{
	/// <summary>
	/// The Global API currently communicates errors via exceptions.
	/// When catching exceptions all Global API exceptions should be subclasses of GlobalException.
	/// This exception is the base exception class.
	/// </summary>
	public class GlobalException : Exception
	{
		// Default exception
		public GlobalException()
		{
		}

		// Exception with message
		public GlobalException(string message)
			: base(message)
		{
		}
	}

	public class RepositoryError : GlobalException
	{
		/// <summary>
		/// For example, an argument of "timeout" gives the message "Repository error: timeout".
		/// </summary>
		public RepositoryError(string error)
			: base("Repository error: " + error)
		{
		}
	}

	public class TraderError : GlobalException
	{
		/// <summary>
		/// Same pattern as RepositoryError, with a trading service prefix.
		/// </summary>
		public TraderError(string error)
			: base("Trading service error: " + error)
		{
		}
	}

	public class StaleSnapshot : GlobalException
	{
		public StaleSnapshot()
		{
		}
	}

	public class DoesNotExist : GlobalException
	{
		/// <summary>
		/// The id becomes the exception message unchanged.
		/// </summary>
		public DoesNotExist(string id)
			: base(id)
		{ }

	}

	public class InsufficientId : GlobalException
	{
		public InsufficientId()
		{
		}
	}

	public class TheIdIsNotUnique : GlobalException
	{
		public TheIdIsNotUnique()
		{
		}
	}

	public class Recursion : GlobalException
	{
		public Recursion()
		{
		}
	}

	public class NothingToCommit : GlobalException
	{
		public NothingToCommit()
		{
		}
	}

	#region general error codes

	// win32 errors
	public static class SystemErrorCode
	{
		/// <summary>
		/// Returns the system message for the code as produced by Win32Exception, or an empty
		/// string if building it throws, so callers never get an exception from this lookup.
		/// </summary>
		public static string GetErrorDescription(int errorCode)
		{
			try
			{
				return new Win32Exception(errorCode).Message;
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}
	}

	#endregion


	#region zone

	public class ContainsNestedZones : GlobalException
	{
		public ContainsNestedZones(string zone)
			: base(zone)
		{
		}
	}

	#endregion


	#region MultiFieldQuery

	public class TooManyOperands : GlobalException
	{
		public TooManyOperands(string setOperation)
			: base(setOperation)
		{
		}
	}

	#endregion


	public class OutOfRange : GlobalException
	{
		public OutOfRange(string field)
			: base(field)
		{
		}
	}
}
