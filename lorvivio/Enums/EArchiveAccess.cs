/*
 * Archive access levels; only FullAccess carries an operation id, and NoAccess has none.
 */
using lorvivio.Attributes;

namespace lorvivio.Enums
{
    public enum EArchiveAccess
    {
        NoAccess,
        [OperationId("{258744F8-7430-48F2-B9C8-CB5FE5B3E20B}")]
        FullAccess
    }
}
