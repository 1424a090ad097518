/*
 * Mirrors a DetectorMacroCondition as an editable model of its event type, source and alert state,
 * copied in from a condition and out again by Build.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ru.MMSS;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Conditions
{
    [ModelObjectType(typeof(DetectorMacroCondition))]
    internal class DetectorConditionModel : BaseModelObject
    {
        public DetectorConditionModel()
        {
        }

        public DetectorConditionModel(DetectorMacroCondition condition)
        {
            Event = condition.EventType;
            Source = condition.Source;
            State = condition.State;
        }
        
        /// <summary>
        /// Holds the condition's EventType; the constructor and Build map between the two names.
        /// </summary>
        public String Event { get; set; }
        public String Source { get; set; }
        public EAlertState State { get; set; }
        
        public override object Build()
        {
            return new DetectorMacroCondition() { EventType = Event, Source = Source, State = State };
        }
    }
}
