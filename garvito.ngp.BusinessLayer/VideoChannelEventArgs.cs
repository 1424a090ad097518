/*
 * Event arguments that hand handlers the channel in use before a change, fixed at construction.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	public class VideoChannelEventArgs : EventArgs
	{
		private readonly IGrabberChannel _oldChannel;

		public VideoChannelEventArgs(IGrabberChannel oldChannel)
		{
			_oldChannel = oldChannel;
		}

		public IGrabberChannel OldChannel
		{
			get { return _oldChannel; }
		}
	}
}
