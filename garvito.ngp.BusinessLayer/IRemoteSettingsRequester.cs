/*
 * Starts a remote settings request; completion arrives through RequestRemoteSettingsCompleted.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
	
	public interface IRemoteSettingsRequester
	{
		void RequestRemoteSettings();
		event EventHandler<RequestRemoteSettingsCompletedEventArg> RequestRemoteSettingsCompleted;
	}

}
