/*
 * Telemetry priorities from Lowest (0) to Highest (4) in declared order, each tagged with its own
 * operation id, so a larger numeric value means a higher priority.
 */
using lorvivio.Attributes;

namespace lorvivio.Enums
{
    public enum ETelemetryPriority
    {
        [OperationId("{E55B8171-459A-4B68-9223-FE85C4BCB9BB}")]
        Lowest,
        [OperationId("{A644F32A-391B-409D-9B7A-C2C9B02D3F05}")]
        Low,
        [OperationId("{3FBBE47A-92E8-4495-8827-3A75C2C02706}")]
        Normal,
        [OperationId("{8D3BC0F8-E974-4789-9276-F42183C7CA85}")]
        High,
        [OperationId("{3574B499-BD74-4257-9560-45640F989E0F}")]
        Highest
    }
}
