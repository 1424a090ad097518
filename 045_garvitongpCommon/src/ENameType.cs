using omg.org.CosNaming;

namespace garvito.ngp.Common
{
    public enum ENameType
    {
        NT_UNKNOWN = 0,
        NT_GLOBAL_NAME = 1,
        NT_LOCAL_NAME = 2,
        NT_ROLE_NAME = 3,
        NT_SHARED = 4,
        NT_INCOMPLETE = 5
    };
}
