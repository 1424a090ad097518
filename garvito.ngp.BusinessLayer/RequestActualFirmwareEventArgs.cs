/*
 * Event data reporting the state of a firmware request together with the device firmware string;
 * both values are fixed by the constructor and read-only afterwards.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    public class RequestActualFirmwareEventArgs : EventArgs
    {
        public RequestActualFirmwareEventArgs(ERequestFirmwareOperationState state, string deviceFirmware)
        {
            OperationState = state;
            DeviceFirmware = deviceFirmware;
        }

        public ERequestFirmwareOperationState OperationState
        {
            get;
            private set;
        }

        public string DeviceFirmware
        {
            get;
            private set;
        }

    }
}
