/*
 * Mirrors a DeviceMacroCondition as an editable model of a device name and EIpDeviceState, copied
 * in from a condition and into a new one by Build.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ru.Equipment;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Conditions
{
    [ModelObjectType(typeof(DeviceMacroCondition))]
    internal class DeviceConditionModel : BaseModelObject
    {
        /// <summary>
        /// Leaves Device null and State at the enum's zero value.
        /// </summary>
        public DeviceConditionModel()
        {
        }

        public DeviceConditionModel(DeviceMacroCondition macro)
        {
            Device = macro.Device;
            State = macro.State;
        }
        
        public String Device { get; set; }
        public EIpDeviceState State { get; set; }
        
        public override object Build()
        {
            return new DeviceMacroCondition() { State = State, Device = Device };
        }
    }
}
