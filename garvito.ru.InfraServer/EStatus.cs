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

        // Names 044's Global/Groups uses: an object added, an object changed.
        New = S_Added, Modified = S_Changed,
        // Names the admin client (025) uses for the same values.
        eObjectStatus_Normal = S_Added,
        ST_STARTED = S_Started,
        ST_STOPED = S_Stopped,

        // Names the business layer (044) and the console (033) use, mapped by the callers' meaning:
        // a new object, the object started (running, working, ready), its start failed, it stopped,
        // it was removed, it ended abnormally (crashed, restarted by its host), its config changed.
        POE_CREATED = S_Added, ES_CREATED = S_Added, Created = S_Added, added = S_Added,
        POE_STARTED = S_Started, ES_RUNNING = S_Started, Running = S_Started, Started = S_Started,
        Activated = S_Started, ASTarted = S_Started, IS_Running = S_Started, AppWorked = S_Started,
        esRunning = S_Started, Ready = S_Started,
        POE_FAILED = S_StartingFailed, ES_FAILED = S_StartingFailed, AppFailed = S_StartingFailed,
        ConfigError = S_StartingFailed,
        POE_SINKED = S_Stopped, ES_STOPPED = S_Stopped, Stopped = S_Stopped, AppStopped = S_Stopped,
        esStopped = S_Stopped,
        POE_REMOVED = S_Removed, ES_DELETED = S_Removed, Removed = S_Removed, deleted = S_Removed,
        POE_RESTARTED = S_Abended, ES_CRASHED = S_Abended, AppCrashed = S_Abended, esRestarted = S_Abended,
        Stopping = S_Stopping,
        POE_CHANGED = S_Changed, Changed = S_Changed, modified = S_Changed, enItemCompleted = S_Changed,
        ok = S_Changed,
        POE_UNAVAILABLE = S_LicenseFailed
    }
}
