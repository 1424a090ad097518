/*
 * Immutable parameter descriptor: a name and display name plus the runtime Type it is declared
 * with.
 */
using System;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class DeviceNodeOperationParameter : ComponentWithDisplayName, IDeviceNodeOperationParameter
    {
        public DeviceNodeOperationParameter(string name, string displayName, Type type) : base(name, displayName)
        {
            Type = type;
        }

        public Type Type { get; }
    }
}
