/*
 * Map access levels numbered 0, 1 and 2 in declared order, each tagged with an operation id.
 */
using lorvivio.Attributes;

namespace lorvivio.Enums
{
    public enum EMapAccess
    {
        [OperationId("{39049799-695A-4BC9-A76A-131AFA378111}")]
        ViewOnly = 0,
        [OperationId("{9EB4684C-E378-43BF-85B0-00BCB9C1B91C}")]
        ViewScale,
        [OperationId("{444B4B3B-626C-4559-9732-A00C366B01E0}")]
        Full
    }
}
