/*
 * Immutable event descriptor: a named, displayable event plus the name of the component that
 * supplies it and its notification phase type.
 */
using garvito.ru.InfraServer;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class DeviceNodeEvent : ComponentWithDisplayName, IDeviceNodeEvent
    {
        public string EventSupplierName { get; private set; }
        public NotificationPhaseType PhaseType { get; private set; }

        public DeviceNodeEvent(string name, string displayName, string eventSupplierName, NotificationPhaseType phaseType) : base(name, displayName)
        {
            EventSupplierName = eventSupplierName;
            PhaseType = phaseType;
        }
    }
}
