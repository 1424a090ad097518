/*
 * Declares four exception types for alert failures. Each has only a parameterless constructor and
 * carries no message or data, so callers can tell the cases apart only by catch type.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	public class AlertLockedException : Exception
	{
		public AlertLockedException()
		{ }
	}

	public class TooManyActiveAlertsException : Exception
	{
		public TooManyActiveAlertsException()
		{ }
	}

	public class InvalidAlertIdException : Exception
	{
		public InvalidAlertIdException()
		{ }
	}
	public class InvalidAlertStateException : Exception
	{
		public InvalidAlertStateException() : base()
		{ }
	}
}
