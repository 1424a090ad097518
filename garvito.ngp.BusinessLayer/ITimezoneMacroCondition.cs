/*
 * Condition data: a timezone Guid and a TimezonesBoundary case.
 */
using System;
using garvito.ru.NVRBL;

namespace garvito.ngp.BusinessLayer
{
    public interface ITimezoneMacroCondition
    {
        Guid TimezoneId { get; set; }
        TimezonesBoundary BoundaryCase { get; set; }
    }
}
