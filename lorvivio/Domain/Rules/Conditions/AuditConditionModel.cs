/*
 * Wraps an AuditMacroCondition without exposing its fields; NotSupported is always true, and Build
 * returns the wrapped instance itself, not a copy.
 */
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Conditions
{
    [ModelObjectType(typeof(AuditMacroCondition))]
    internal class AuditConditionModel : BaseModelObject
    {
        private readonly AuditMacroCondition _macro;
        /// <summary>
        /// Leaves _macro null, so Build then returns null.
        /// </summary>
        public AuditConditionModel()
        {
        }

        public AuditConditionModel(AuditMacroCondition macro)
        {
            _macro = macro;
        }
        
        public bool NotSupported
        {
            get { return true; }
        }
        
        public override object Build()
        {
            return _macro;
        }
    }
}
