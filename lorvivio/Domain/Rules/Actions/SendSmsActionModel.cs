/*
 * Model for an SMS action holding notifier, recipient and message text. The constructor copies
 * them from an action, and Build makes a new action with the same three values.
 */
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Core;
using lorvivio.Attributes;
using lorvivio.Interfaces;

namespace lorvivio.Domain.Rules.Actions
{
    [ModelObjectType(typeof(SendSMSAction))]
    class SendSMSActionModel : BaseModelObject
    {
        public SendSMSActionModel()
        {
        }

        public SendSMSActionModel(SendSMSAction action)
        {
            Notifier = action.Notifier;
            Recipient = action.Recipient;
            MessageText = action.MessageText;
        }

        public string Notifier { get; set; }
        public string Recipient { get; set; }
        public string MessageText { get; set; }

        /// <summary>
        /// A new action is created on each call, so later edits to the model do not change an
        /// action built earlier.
        /// </summary>
        public override object Build()
        {
            var action = new SendSMSAction
            {
                Notifier = Notifier,
                Recipient = Recipient,
                MessageText = MessageText,
            };

            return action;
        }
    }
}
