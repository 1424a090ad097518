/*
 * Event data carrying the result of a remote settings request, set once in the constructor.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    public class RequestRemoteSettingsCompletedEventArg : EventArgs
    {
        public RequestRemoteSettingsCompletedEventArg(ERequestRemoteSettingsResult result)
        {
           Result = result;
        }

        public ERequestRemoteSettingsResult Result { get; private set; }
    }
}
