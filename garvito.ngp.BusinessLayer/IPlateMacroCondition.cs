/*
 * Condition data: a camera name, a list Guid, object Guids and a presence flag.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    public interface IPlateMacroCondition
    {
        string Camera { get; set; }
        Guid List { get; set; }
        Guid[] Objects { get; set; }
        bool Presence { get; set; }
    }
}
