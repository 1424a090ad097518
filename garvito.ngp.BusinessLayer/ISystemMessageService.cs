using System;

namespace garvito.ngp.BusinessLayer
{
	public delegate void FreeHostsListChangedDelegate();

#if false // a repeat of InvalidSponsorHostDelegate of another signature; the build uses the one in 045 VendorInfo.cs, with which 044 Root raises it
	public delegate void InvalidSponsorHostDelegate(string sponsorHost);
#endif

	public interface ISystemMessageService
	{
        ISystemMessageEnumerator GetMessageEnumerator(
			SystemMessageFilter filter,
			int maxPortionSize);

        void RemoveOldMessages(DateTime time);

		event EventHandler<MessageReceivedEventArgs> MessageReceived;
	}
}
