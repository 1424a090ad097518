/*
 * Telemetry access: NoAccess (0) has no operation id, while Control (1) has one.
 */
using lorvivio.Attributes;

namespace lorvivio.Enums
{
    public enum ETelemetryAccess
    {
        NoAccess,
        [OperationId("{E7704FDE-2BE0-4E60-AED6-E2CAFFE6A452}")]
        Control
    }
}
