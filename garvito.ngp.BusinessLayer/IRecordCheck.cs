/*
 * Check data: a camera name, an archive name and a TimeSpan depth.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    public interface IRecordCheck
    {
        string Camera { get; set; }
        string Archive { get; set; }
        TimeSpan Depth { get; set; }
    }
}
