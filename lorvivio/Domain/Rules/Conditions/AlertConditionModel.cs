/*
 * Mirrors an AlertMacroCondition as an editable model holding its Zone and AlertCase; the second
 * constructor copies them in and Build writes them into a fresh condition.
 */
using System;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Conditions
{
    [ModelObjectType(typeof(AlertMacroCondition))]
    internal class AlertConditionModel : BaseModelObject
    {
        public AlertConditionModel()
        {
        }

        public AlertConditionModel(AlertMacroCondition macro)
        {
            Zone = macro.Zone;
            Case = macro.Case;
        }
        
        public String Zone { get; set; }
        public AlertCase Case { get; set; }   
        
        /// <summary>
        /// Each call returns a separate condition instance.
        /// </summary>
        public override object Build()
        {
            return new AlertMacroCondition() { Zone = Zone, Case = Case };
        }
    }
}
