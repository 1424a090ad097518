/*
 * Condition data: a camera name and an EStateControlChange state.
 */
using garvito.ru.Notification;

namespace garvito.ngp.BusinessLayer
{
    public interface IWriteMacroCondition
    {
        string Camera { get; set; }
        EStateControlChange State { get; set; }
    }
}
