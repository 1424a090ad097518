/*
 * Mirrors a GotoPTZPresetAction as an editable model of a telemetry name and preset number, copied
 * in from an action and built into a new one by Build.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Actions
{
    [ModelObjectType(typeof(GotoPTZPresetAction))]
    internal class GotoPTZPresetActionModel : BaseModelObject
    {
        /// <summary>
        /// Leaves Telemetry null and PresetNumber zero until they are set.
        /// </summary>
        public GotoPTZPresetActionModel()
        {
        }

        public GotoPTZPresetActionModel(GotoPTZPresetAction action)
        {
            Telemetry = action.Telemetry;
            PresetNumber = action.PresetNumber;
        }
        
        public String Telemetry { get; set; }
        public Int32 PresetNumber { get; set; }
        
        public override object Build()
        {
            return new GotoPTZPresetAction() { Telemetry = Telemetry, PresetNumber = PresetNumber };
        }
    }
}
