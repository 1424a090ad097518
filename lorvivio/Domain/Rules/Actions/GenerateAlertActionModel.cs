/*
 * Mirrors a GenerateAlertAction as an editable model; the second constructor copies its zone,
 * archive, offset and mode, and Build returns a new action with those four values.
 */
using System;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Actions
{
    [ModelObjectType(typeof(GenerateAlertAction))]
    internal class GenerateAlertActionModel : BaseModelObject
    {
        public GenerateAlertActionModel()
        {
        }

        public GenerateAlertActionModel(GenerateAlertAction action)
        {
            Zone = action.Zone;
            Archive = action.Archive;
            Offset = action.Offset;
            Mode = action.Mode;
        }

        public String Zone { get; set; }
        public String Archive { get; set; }
        public TimeSpan Offset { get; set; }
        /// <summary>
        /// Enum nested in RuleAction, assigned to and from the action's Mode with no conversion.
        /// </summary>
        public garvito.ngp.BusinessLayer.RuleAction.ERaiseAlertMode Mode { get; set; }
        
        public override object Build()
        {
            return new GenerateAlertAction() { Zone = Zone, Archive = Archive, Mode = Mode, Offset = Offset };
        }
    }
}
