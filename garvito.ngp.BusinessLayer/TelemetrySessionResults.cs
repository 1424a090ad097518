/*
 * Result types for telemetry control. TelemetrySessionOwner names a user and a host.
 * TelemetrySessionAvailableResult pairs an availability flag with the current owner, and
 * AcquireTelemetrySessionResult pairs a session with the owner recorded as blocking it.
 * PresetDescription, the only type here with public setters, joins a label to an absolute
 * position.
 */
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
    public class TelemetrySessionOwner
    {
        public TelemetrySessionOwner(string userName, string hostName)
        {
            UserName = userName;
            HostName = hostName;
        }

        public string UserName { get; private set; }

        public string HostName { get; private set; }
    };

    public class TelemetrySessionAvailableResult
    {
        public TelemetrySessionAvailableResult(bool isAvailable, TelemetrySessionOwner currentSessionOwner)
        {
            IsAvaliable = isAvailable;
            CurrentSessionOwner = currentSessionOwner;
        }

        public bool IsAvaliable { get; private set; }
        public TelemetrySessionOwner CurrentSessionOwner { get; private set; }
    }

    public class AcquireTelemetrySessionResult
    {
        /// <summary>
        /// Both values are stored as given; this type does not require either of them to be
        /// non-null.
        /// </summary>
        public AcquireTelemetrySessionResult(ITelemetryControlSession session, TelemetrySessionOwner blockingTelemetry)
        {
            Session = session;
            BlockingTelemetry = blockingTelemetry;
        }

        public ITelemetryControlSession Session { get; private set; }

        public TelemetrySessionOwner BlockingTelemetry { get; private set; }
    }

    public class PresetDescription
    {
        public string Label { get; set; }
        public AbsolutePositionInformation AbsolutePosition { get; set; }
    }

}
