/*
 * Exception types derived from TimeCompressorError with fixed or formatted messages;
 * StorageNotFound without an argument formats an empty string, so its message ends right after the
 * colon.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	public class VmdaNotFound : TimeCompressorError
	{
		public VmdaNotFound()
			: base("The camera doesn't have any VMDA sources.")
		{
		}
	}

	public class StorageNotFound : TimeCompressorError
	{
		public StorageNotFound(string message)
			: base(string.Format("Couldn't find the bound Multimedia Storage: {0}", message))
		{
		}

		public StorageNotFound()
			: this(string.Empty)
		{
		}

	}

	public class MonitorError : TimeCompressorError
	{
		/// <summary>
		/// e must not be null, since its Message is read before e is kept as the inner exception.
		/// </summary>
		public MonitorError(Exception e)
			: base(e.Message, e)
		{
		}
	}
}
