/*
 * Mirrors an ArmStateAction as an editable model, copying Zone and NewState in from an existing
 * action.
 */
using System;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Actions
{
    [ModelObjectType(typeof(ArmStateAction))]
    internal class ArmStateActionModel : BaseModelObject
    {
        public ArmStateActionModel()
        {
        }

        public ArmStateActionModel(ArmStateAction action)
        {
            Zone = action.Zone;
            NewState = action.NewState;
        }
        
        public String Zone { get; set; }
        public Boolean NewState { get; set; }
        
        /// <summary>
        /// Creates a new ArmStateAction on each call, so later edits to the returned action never
        /// touch this model.
        /// </summary>
        public override object Build()
        {
            return new ArmStateAction() { NewState = NewState, Zone = Zone};
        }
    }
}
