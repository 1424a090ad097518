/*
 * Turns an equipment holder into a flat list of EquipmentInfo entries in a fixed order: video
 * channels, microphones, PTZs, IO devices, speakers, embedded storages, then device nodes. IO
 * devices and device nodes are the only kinds with children. Rays and relays are nested under
 * their IO device, and device nodes are walked recursively. When includeSettings is set, each
 * entry also receives the component's visible settings as strings, keyed by property name.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using garvito.ngp.BusinessLayer;
using Drarerex.Ngp.BusinessLayer.Configuration;
using lorvivio.Utility;

namespace lorvivio.Parsers
{
    [Export]
    public class EquipmentParser
    {

        public List<EquipmentInfo> Parse(IEquipmentHolder holder, bool includeSettings)
        {
            var result = new List<EquipmentInfo>();

            visitChildren(holder.VideoChannels, includeSettings, result);

            visitChildren(holder.Microphones, includeSettings, result);

            visitChildren(holder.PTZs, includeSettings, result);
            
            var ioDeviceResult = new List<EquipmentInfo>();
            // IO devices are collected into a separate list first so their rays and relays can be
            // attached before the devices join the result after the PTZs.
            visitChildren(holder.IoDeviceChannels, includeSettings, ioDeviceResult);
            foreach (var equipmentChildren in ioDeviceResult)
            {
                // The device is looked up again by the entry's Id to reach its Rays and Relays,
                // which become children of that entry rather than top-level items.
                var ioDevice = holder.IoDeviceChannels.Lookup(equipmentChildren.Id);
                visitChildren(ioDevice.Rays, includeSettings, equipmentChildren.Children);
                visitChildren(ioDevice.Relays, includeSettings, equipmentChildren.Children);
            }

            result.AddRange(ioDeviceResult);

            visitChildren(holder.Speakers, includeSettings, result);

            visitChildren(holder.EmbeddedStorages, includeSettings, result);

            visitChildren(holder.DeviceNodes, includeSettings, result);

            return result;
        }

        public void PrintSettings(IConfigurable configurable, EquipmentInfo info)
        {
            if (configurable == null)
            {
                return;
            }

            PrintSettings(configurable.GetSettings(), info);
        }

        /// <summary>
        /// Only properties that pass IsVisible are copied. A null value is written as the text
        /// "&lt;null&gt;", and a repeated property name overwrites the earlier entry.
        /// </summary>
        public void PrintSettings(ISettings settings, EquipmentInfo info)
        {
            var propEnum = settings.PropertiesValue;
            foreach (var prop in propEnum.Keys)
            {
                if (!prop.IsVisible())
                {
                    continue;
                }

                var v = propEnum[prop].Value;
                info.Settings[prop.Name] = v != null ? v.ToString() : "<null>";
            }
        }

        /// <summary>
        /// A child that is not IConfigurable is passed on as null, which PrintSettings ignores, so
        /// its entry carries no settings.
        /// </summary>
        private void visitChildren<T>(IEnumerable<T> childsList, bool includeSettings, List<EquipmentInfo> destinationList) where T : INamedComponent
        {
            foreach (var child in childsList)
            {
                var childInfo = new EquipmentInfo(child.Name);
                if (includeSettings)
                {
                    PrintSettings(child as IConfigurable, childInfo);
                }

                destinationList.Add(childInfo);
            }
        }

        private void visitChildren(IEnumerable<IDeviceNode> childsList, bool includeSettings, List<EquipmentInfo> destinationList)
        {
            foreach (var child in childsList)
            {
                var childInfo = new EquipmentInfo(child.Name);
                if (includeSettings)
                {
                    PrintSettings(child, childInfo);
                }

                // Recursion through Nodes puts nested device nodes into Children at every depth,
                // each parent before its descendants.
                visitChildren(child.Nodes, includeSettings, childInfo.Children);

                destinationList.Add(childInfo);
            }
        }

    }
}
