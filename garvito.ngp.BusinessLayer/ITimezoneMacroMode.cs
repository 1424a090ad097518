/*
 * A macro mode that also carries a timezone Guid.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    public interface ITimezoneMacroMode : IMacroMode
    {
        Guid Timezone {get; set;}
    }
}
