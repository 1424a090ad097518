/*
 * Condition data: a camera name, a PtzEventReason and a preset number.
 */
using garvito.ru.Equipment;

namespace garvito.ngp.BusinessLayer
{
    public interface IPtzMacroCondition
    {
        string Camera { get; set; }
        PtzEventReason Reason { get; set; }
        int Preset { get; set; }
    }
}
