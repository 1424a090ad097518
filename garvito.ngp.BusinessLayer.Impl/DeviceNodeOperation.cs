/*
 * Immutable operation descriptor pairing a name and display name with a parameter list; DeviceNode
 * passes null for unit-defined operations.
 */
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class DeviceNodeOperation : ComponentWithDisplayName, IDeviceNodeOperation
    {
        internal DeviceNodeOperation(string name, string displayName, IEnumerable<IDeviceNodeOperationParameter> parameters) : base(name, displayName)
        {
            Parameters = parameters;
        }

        public IEnumerable<IDeviceNodeOperationParameter> Parameters { get; }
    }
}
