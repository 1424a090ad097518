using Ch.Elca.Iiop.Idl;

namespace garvito.ru.InfraServer {

    [System.SerializableAttribute()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/StartupType:1.0")]
    [IdlEnumAttribute()]
    public enum StartupType {
        
        ST_AUTOMATIC,
        
        ST_MANUAL,
        
        ST_DISABLED,

        ST_DELETED
    }
}
