/*
 * Condition data: a relay name and an EStateControlChange state.
 */
using garvito.ru.Notification;

namespace garvito.ngp.BusinessLayer
{
    public interface IRelayMacroCondition
    {
        string Relay { get; set; }
        EStateControlChange State { get; set; }
    }
}
