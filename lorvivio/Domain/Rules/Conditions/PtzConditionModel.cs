/*
 * Mirrors a PtzMacroCondition as an editable model of a camera name and PtzEventReason, copied in
 * from a condition and written into a new one by Build.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ru.Equipment;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Conditions
{
    [ModelObjectType(typeof(PtzMacroCondition))]
    internal class PtzConditionModel : BaseModelObject
    {
        public PtzConditionModel()
        {
        }

        /// <summary>
        /// Dereferences the argument, so a null condition throws.
        /// </summary>
        public PtzConditionModel(PtzMacroCondition macro)
        {
            Camera = macro.Camera;
            Reason = macro.Reason;
        }
        
        public String Camera { get; set; }
        public PtzEventReason Reason { get; set; }
        
        public override object Build()
        {
            return new PtzMacroCondition() { Camera = Camera, Reason = Reason };
        }
    }
}
