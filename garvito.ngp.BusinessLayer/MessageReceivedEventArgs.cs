/*
 * Event data carrying one received system message in a readonly public field.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	public class MessageReceivedEventArgs : EventArgs
	{
		public readonly ISystemMessage Message;

		public MessageReceivedEventArgs(ISystemMessage message)
		{
			Message = message;
		}
	}
}
