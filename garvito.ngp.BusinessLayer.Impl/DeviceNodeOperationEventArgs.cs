/*
 * Event data for an operation on a device node: an id, a name and an integer result. The full
 * constructor takes them in the order id, name, result.
 */
using System;


namespace garvito.ngp.BusinessLayer.Impl
{
    internal class DeviceNodeOperationEventArgs : EventArgs
    {
        public string Id;
        public int Result;
        public string Name;

        internal DeviceNodeOperationEventArgs()
        {

        }

        internal DeviceNodeOperationEventArgs(string id, string name, int result)
        {
            Id = id;
            Result = result;
            Name = name;
        }
    }
}
