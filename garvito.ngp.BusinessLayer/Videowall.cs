/*
 * Videowall types: a struct wrapping raw status bytes, four exceptions with no message or data, so
 * callers tell those failures apart only by type, and two event argument classes whose public
 * fields are filled in after construction.
 */
using System;


namespace garvito.ngp.BusinessLayer
{
	#region status

	public struct VideowallStatusDesc
	{
		public VideowallStatusDesc(byte[] d)
		{
			data = d;
		}

		public byte[] data;
	}

	#endregion

	public class CoordinatorUnavailableException : Exception
	{
		public CoordinatorUnavailableException()
		{
		}
	}

	public class WallDisconnectedException : Exception
	{
		public WallDisconnectedException()
		{
		}
	}

	public class ControlConflictException : Exception
	{
		public ControlConflictException()
		{
		}
	}

	public class WallAlreadyRegisteredException : Exception
	{
		public WallAlreadyRegisteredException()
		{
		}
	}

	public class VideowallStatusEventArgs : EventArgs
	{
		public Guid WallId;
		public DateTime When;
		public bool Connected;

		public VideowallStatusEventArgs()
		{
		}
	}

	public class VideowallControlDataAckEventArgs : EventArgs
	{
		public Guid WallId;
		public Int32 AckSeqNumber;

		public VideowallControlDataAckEventArgs()
		{
		}
	}
}
