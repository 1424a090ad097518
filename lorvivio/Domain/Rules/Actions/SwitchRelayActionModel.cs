/*
 * Model for a switch relay action with a Relay string and an Effect of type StateControlSwitch.
 * The constructor copies both from an action, and Build makes a new action from them.
 */
using CommonNotification;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Core;
using lorvivio.Attributes;
using lorvivio.Interfaces;

namespace lorvivio.Domain.Rules.Actions
{
    [ModelObjectType(typeof(SwitchRelayAction))]
    class SwitchRelayActionModel : BaseModelObject
    {
        public SwitchRelayActionModel()
        {
        }

        public SwitchRelayActionModel(SwitchRelayAction action)
        {
            Relay = action.Relay;
            Effect = action.Effect;
        }

        public string Relay { get; set; }
        public StateControlSwitch Effect { get; set; }

        public override object Build()
        {
            var action = new SwitchRelayAction
            {
                Relay = Relay,
                Effect = Effect
            };

            return action;
        }
    }
}
