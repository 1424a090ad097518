/*
 * An IDL enum of startup modes, with alias names added for the four wire values.
 */
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.InfraServer {

    [System.SerializableAttribute()]
    [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/StartupType:1.0")]
    [IdlEnumAttribute()]
    public enum StartupType {
        
        ST_AUTOMATIC,
        
        ST_MANUAL,
        
        ST_DISABLED,

        /// <summary>
        /// The four IDL members take values 0 to 3 in order, and the aliases add no new values.
        /// </summary>
        ST_DELETED,

        // Names the admin client (025) uses for the same values.
        AUTOMATIC = ST_AUTOMATIC,
        STARTUP_AUTO = ST_AUTOMATIC,
        MANUAL = ST_MANUAL,
        STARTUP_MANUAL = ST_MANUAL,
        DISABLED = ST_DISABLED,
        STARTUP_DISABLED = ST_DISABLED,
        STARTUP_UNUSED = ST_DELETED
    }
}
