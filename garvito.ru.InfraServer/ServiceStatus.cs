using Ch.Elca.Iiop.Idl;

namespace garvito.ru.InfraServer {

    [System.SerializableAttribute()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/ServiceStatus:1.0")]
    [IdlEnumAttribute()]
    public enum ServiceStatus {
        
        SS_STARTED,
        
        SS_STOPPED,
        
        SS_UNKNOWN,

        // Names the admin client (025) uses for the same values.
        Started = SS_STARTED,
        active = SS_STARTED,
        Stopped = SS_STOPPED,
        Unknown = SS_UNKNOWN,
        // 044 WebServerConfigurator: the web server object is running.
        AdminState_online = SS_STARTED
    }
}
