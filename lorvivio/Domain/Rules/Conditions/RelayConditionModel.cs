/*
 * Mirrors a RelayMacroCondition as an editable model of a relay name and EStateControlChange,
 * copied in from a condition and out by Build.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ru.Notification;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Conditions
{
    [ModelObjectType(typeof(RelayMacroCondition))]
    internal class RelayConditionModel : BaseModelObject
    {
        /// <summary>
        /// Leaves Relay null and State at the enum's zero value until they are set.
        /// </summary>
        public RelayConditionModel()
        {
        }

        public RelayConditionModel(RelayMacroCondition macro)
        {
            Relay = macro.Relay;
            State = macro.State;
        }
        
        public String Relay { get; set; }
        public EStateControlChange State { get; set; }  
        
        public override object Build()
        {
            return new RelayMacroCondition() { Relay = Relay, State = State };
        }
    }
}
