/*
 * Creates and deletes the device nodes of one IP device, either directly under the device or
 * nested under another node. The constructor fixes the parent once, along with the collection that
 * new units go into: the parent node's ChildNodes or the device's DeviceNodes. CreateFactoryMethod
 * builds a factory whose params object is later fed back into Create. Create builds the unit,
 * registers it, adds default children, notifies an optional callback and saves. Delete removes the
 * child nodes and then the node itself from the provider, drops the node from the parent
 * collection and saves the device unit.
 */
using System.Collections.Generic;
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl
{
    using IUnitBase = Drarerex.Ngp.BusinessLayer.Configuration.IUnit;

    internal class DeviceNodeServiceProvider : TypedServiceProvider<IDeviceNode>
    {
        private readonly IpDevice _device;
        private readonly DeviceUnit _deviceUnit;
        private readonly BaseUnit _parentUnit;
        private readonly IUnitCollection<DeviceNodeUnit> _parentNodeUnitCollection;  // Not null when _parentUnit is DeviceNodeUnit, null when _parentUnit is DeviceUnit.

        public DeviceNodeServiceProvider(IIpDevice device, DeviceNodeUnit parent = null) // parent - null creates DeviceNodeUnit on device.
        {
            // The as cast turns an IIpDevice that is not an IpDevice into null, which then goes to
            // the null guard.
            _device = device as IpDevice;
            GuardBl.ArgumentNotNull(_device, "device");
            _deviceUnit = _device.Unit.Value;
            _parentUnit = parent ?? (BaseUnit)_deviceUnit;
            _parentNodeUnitCollection = parent != null ? parent.ChildNodes : _deviceUnit.DeviceNodes; // If no parent then add to container device.
        }
        public override IConfigurableFactoryMethod CreateFactoryMethod()
        {
            // The type names of every DeviceNode this provider already holds are handed to the
            // factory params.
            var allDeviceNodesTypeName = this.OfType<DeviceNode>().Select(dn => dn.TypeName).ToList();
            var unit = new DeviceNodeFactoryParams(RepositoryManager.Get(), _deviceUnit, _parentUnit, allDeviceNodesTypeName);
            return new DeviceNodeFactory(this, unit);
        }
        public override void Create(string name, params object[] createParams)
        {
            // createParams layout: index 0 is the DeviceNodeFactoryParams from
            // CreateFactoryMethod, and index 1 is an optional ComponentCreationParameters
            // callback. A malformed call is logged and ignored without throwing.
            if (createParams.Length < 1)
            {
                Log.Error("Incorrect unit creation params!");
                return; // Quitting.
            }
            var param = createParams[0] as DeviceNodeFactoryParams; // Unit factory creation parameters.
            if (param == null)
            {
                Log.Error("Incorrect unit creation params!");
                return; // Quitting.
            }
            var unit = new DeviceNodeUnit(_deviceUnit, _parentUnit, param.DeviceNodeType);
            unit.DisplayName = param.DisplayName;
            _parentNodeUnitCollection.Add(unit.Uid, unit); // Should be done before creating default children.
            // The default children come from the node type's Children list and are built against
            // the owning device unit.
            DeviceNodeUnit.CreateDefault(_deviceUnit, unit, param.DeviceNodeType.Children);
            unit.SetDirty();
            // The callback fires before Save, so the receiver gets the unit while it is marked
            // dirty and not yet saved.
            callCallback(unit, createParams); // Notify the caller about node is created.
            unit.Save();
        }
        public override void Delete(IDeviceNode unit)
        {
            foreach (IDeviceNode ch in unit.Nodes)
                Remove(ch);
            Remove(unit);  // Should be after removing children. Otherwise graph builder cannot find children nodes.
            _deviceUnit.SetDirty();

            // Now remove from configuration core's containers.
            var deviceNode = unit as DeviceNode;
            if (deviceNode != null)
                _parentNodeUnitCollection.Remove(deviceNode.Unit.Value.Uid);  // Should be before saving!

            _deviceUnit.Save();
        }

        private void callCallback(IUnitBase body, params object[] createParams) // Async creation support. Just notify component manager.
        {
            // With a single param, no callback is expected. A second param of the wrong type is
            // only logged as a warning, so the creation still completes.
            if (createParams.Length > 1)
            {
                var callback = createParams[1] as ComponentCreationParameters;
                if (callback == null)
                {
                    Log.Warn("Incorrect callback param!");
                    return;
                }
                callback(new ComponentCreationParametersImpl(body, typeof(IDeviceNode)));
            }
        }
    }
}
