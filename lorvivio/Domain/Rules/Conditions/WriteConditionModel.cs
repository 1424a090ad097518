/*
 * Mirrors a WriteMacroCondition as an editable model of a camera name and an EStateControlChange,
 * copied in from a condition and written into a new one by Build.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ru.Notification;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Conditions
{
    [ModelObjectType(typeof(WriteMacroCondition))]
    internal class WriteConditionModel : BaseModelObject
    {
        /// <summary>
        /// Leaves Camera null and State at the enum's zero value.
        /// </summary>
        public WriteConditionModel()
        {
        }

        public WriteConditionModel(WriteMacroCondition macro)
        {
            Camera = macro.Camera;
            State = macro.State;
        }
        
        public String Camera { get; set; }
        public EStateControlChange State { get; set; }  
        
        public override object Build()
        {
            return new WriteMacroCondition() { Camera = Camera, State = State };
        }
    }
}
