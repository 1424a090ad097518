using System;

namespace garvito.ngp.BusinessLayer
{
	public delegate void FreeHostsListChangedDelegate();

	public delegate void InvalidSponsorHostDelegate(string sponsorHost);

	public interface ISystemMessageService
	{
        ISystemMessageEnumerator GetMessageEnumerator(
			SystemMessageFilter filter,
			int maxPortionSize);

        void RemoveOldMessages(DateTime time);

		event EventHandler<MessageReceivedEventArgs> MessageReceived;
	}
}
