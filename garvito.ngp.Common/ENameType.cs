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
        NT_INCOMPLETE = 5,

        // The names other parts use for these six shapes, each mapped by hand to the shape its
        // caller reads: a host-owned name ("hosts/N/T.1"), a domain name ("domains/D/N/T.1"), a
        // name relative to this node ("T.1/ap"), a role ("roles/R[/T.1]") and a shared name ("O/T.1").
        NT_SERVICE_NAME = NT_LOCAL_NAME,
        NT_HOST_NAME = NT_GLOBAL_NAME,
        NT_ACCESS_POINT = NT_INCOMPLETE,
        NT_OBJECT_TYPE = NT_ROLE_NAME,
        NT_GLOBAL_CONFIG = NT_SHARED,
        MAIN_CONFIGURATION = NT_LOCAL_NAME,
        CHILD_CONFIGURATION = NT_INCOMPLETE,
        CORBA_OBJECT = NT_GLOBAL_NAME,
        GlobalName = NT_GLOBAL_NAME,
        GlobalNameLike = NT_ROLE_NAME,
        Role = NT_ROLE_NAME,
        InfraServerHost = NT_LOCAL_NAME,
        InfraServerPackage = NT_GLOBAL_NAME,
        Game = NT_ROLE_NAME,
        Object = NT_LOCAL_NAME,
        ModelObject = NT_LOCAL_NAME,
        Service = NT_INCOMPLETE,
        GlobalObject = NT_SHARED
    };
}
