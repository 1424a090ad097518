/*
 * Event data holding one grabber channel, supplied as the old channel at construction and read
 * through OldChannel; no second channel is carried.
 */
using System;
using garvito.ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer
{
	public class DisplayVideoChannelEventArgs : EventArgs
	{
		private IGrabberChannel _oldChannel;

		public DisplayVideoChannelEventArgs(IGrabberChannel oldChannel)
		{
			_oldChannel = oldChannel;
		}

		public IGrabberChannel OldChannel { get { return _oldChannel; } }
	}
}
