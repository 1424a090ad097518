/*
 * Mirrors the business-layer TimezoneMacroCondition as an editable model of a timezone Guid and a
 * TimezonesBoundary case, copied in from a condition and out again by Build.
 */
using System;
using garvito.ru.NVRBL;
using lorvivio.Attributes;

namespace lorvivio.Domain.Rules.Conditions
{
    [ModelObjectType(typeof(garvito.ngp.BusinessLayer.Impl.TimezoneMacroCondition))]
    internal class TimezoneConditionModel : BaseModelObject
    {
        public TimezoneConditionModel()
        {
        }

        public TimezoneConditionModel(garvito.ngp.BusinessLayer.Impl.TimezoneMacroCondition macro)
        {
            TimezoneId = macro.TimezoneId;
            BoundaryCase = macro.BoundaryCase;
        }
        
        /// <summary>
        /// Guid.Empty until it is set through the setter or the second constructor.
        /// </summary>
        public Guid TimezoneId { get; set; }
        public TimezonesBoundary BoundaryCase { get; set; }   
        
        public override object Build()
        {
            return new garvito.ngp.BusinessLayer.Impl.TimezoneMacroCondition() { TimezoneId = TimezoneId, BoundaryCase = BoundaryCase };
        }
    }
}
