/*
 * Exception for an unavailable server, with a bare constructor and one that wraps an inner
 * exception with a message.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	public class ServerUnavailableException : ApplicationException
	{
		public ServerUnavailableException() : base() { }
		public ServerUnavailableException(string message, Exception innerException) : base(message, innerException) { }
	}
}
