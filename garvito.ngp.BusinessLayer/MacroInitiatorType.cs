/*
 * Initiator kinds numbered implicitly from User = 0 to Auto = 5.
 */
namespace garvito.ngp.BusinessLayer
{
    public enum MacroInitiatorType
    {
        User, Detector, Timezone, Alert, Timeout, Auto
    }
}
