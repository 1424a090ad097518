/*
 * Copies no fields, unlike the other action models. It keeps the given action, and Build returns
 * that same object, or null when the parameterless constructor was used. NotSupported is always
 * true.
 */
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Core;
using lorvivio.Attributes;
using lorvivio.Interfaces;

namespace lorvivio.Domain.Rules.Actions
{
    [ModelObjectType(typeof(SendEmailAction))]
    class SendEmailActionModel : BaseModelObject
    {
        SendEmailAction _action;

        public SendEmailActionModel()
        {
        }

        public SendEmailActionModel(SendEmailAction action)
        {
            _action = action;
        }

        public bool NotSupported
        {
            get { return true; }
        }

        public override object Build()
        {
            return _action;
        }
    }
}
