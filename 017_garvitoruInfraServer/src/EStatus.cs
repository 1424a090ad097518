using Ch.Elca.Iiop.Idl;

namespace garvito.ru.InfraServer {

    [System.SerializableAttribute()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/EStatus:1.0")]
    [IdlEnumAttribute()]
    public enum EStatus {
        
        S_Added,
        
        S_Started,
        
        S_StartingFailed,
        
        S_Stopped,
        
        S_Removed,
        
        S_Abended,
        
        S_Starting,
        
        S_Stopping,
        
        S_Changed,
        
        S_LicenseFailed,

        // Names the admin client (025) uses for the same values.
        eObjectStatus_Normal = S_Added,
        ST_STARTED = S_Started,
        ST_STOPED = S_Stopped
    }
}
