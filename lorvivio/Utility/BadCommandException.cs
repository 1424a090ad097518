/*
 * Exception for a rejected command; CommandBase.Execute reports its message as an Error result,
 * not a CriticalError.
 */
using System;

namespace lorvivio.Utility
{
	class BadCommandException : Exception
	{
		public BadCommandException(string message) : base(message)
		{
		}
	}
}
