/*
 * Declares the IIOP.NET mapping of a remote state-control contract: a timeout constant, the
 * StateControl interface, and its priority and directive enums. The interface exposes read-only
 * DefaultState and CurrentState booleans, a SetState call that takes a controller id, an EPriority
 * and an EDirective and returns a bool, and ClientsPing, which takes an array of client id
 * strings. Repository IDs and FromIdlName attributes tie each member to its IDL name so that calls
 * are marshalled under those names.
 */
namespace garvito.ru.Notification.StateControl_package {

    #region HEARTBEAT_TIMEOUT_SECONDS

    /// <summary>
    /// IDL:garvito.ru/Notification/StateControl/HEARTBEAT_TIMEOUT_SECONDS:1.0
    /// </summary>
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/StateControl/HEARTBEAT_TIMEOUT_SECONDS:1.0")]
    public sealed class HEARTBEAT_TIMEOUT_SECONDS : Ch.Elca.Iiop.Idl.IIdlEntity {
        /// <summary>
        /// Because this is a C# const, its value of 10 is copied into every assembly that reads it
        /// when that assembly is compiled, so changing it needs those callers to be recompiled.
        /// </summary>
        public const int ConstVal = (10);

        /// <summary>
        /// The private constructor stops the class from being created; it only carries the constant
        /// and its repository ID.
        /// </summary>
        private HEARTBEAT_TIMEOUT_SECONDS() {
        }
    }
    #endregion
}
namespace garvito.ru.Notification {

    #region EStateControlChange

    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/EStateControlChange:1.0")]
    [Ch.Elca.Iiop.Idl.IdlEnumAttribute()]
    [System.Serializable()]
    public enum EStateControlChange {
        /// <summary>
        /// IDL enums go over the wire as their ordinal, so SC_ON is sent as 0 and SC_OFF as 1;
        /// reordering these members changes what peers receive.
        /// </summary>
        SC_ON,
        SC_OFF,
        // Names 044 uses: a source came on line (the macro conditions' first state), went off line.
        EStateControlChange_OnLine = SC_ON,
        /// <summary>
        /// Begin is a third name for SC_ON (0); the aliases add no wire values, so the enum still
        /// has only two distinct values.
        /// </summary>
        Begin = SC_ON,
        EStateControlChange_OffLine = SC_OFF,
    }
    #endregion

    #region StateControl

    /// <summary>
    /// IDL:garvito.ru/Notification/StateControl:1.0
    /// </summary>
    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/StateControl:1.0")]
    [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
    public interface StateControl : Ch.Elca.Iiop.Idl.IIdlEntity {

        #region DefaultState
        
        /// <summary>
        /// DefaultState attribute
        /// Getter return type: bool
        /// </summary>
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("DefaultState")]
        bool DefaultState { 
            // The "_get_" prefix is the CORBA operation name for an attribute getter; the same
            // mapping applies to CurrentState.
            [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("_get_DefaultState")]
            get;
        }
        #endregion

        #region CurrentState
        
        /// <summary>
        /// CurrentState attribute
        /// Getter return type: bool
        /// </summary>
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("CurrentState")]
        bool CurrentState { 
            [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("_get_CurrentState")]
            get;
        }
        #endregion

        #region SetState
        
        /// <summary>
        /// SetState
        /// </summary>
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("SetState")]
        bool SetState([Ch.Elca.Iiop.Idl.StringValueAttribute()  , Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string controllerId, garvito.ru.Notification.StateControl_package.EPriority priority, garvito.ru.Notification.StateControl_package.EDirective directive);
        #endregion

        #region ClientsPing
        
        /// <summary>
        /// ClientsPing
        /// </summary>
        [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("ClientsPing")]
        void ClientsPing([Ch.Elca.Iiop.Idl.IdlSequenceAttribute((long)(0))  , Ch.Elca.Iiop.Idl.WideCharAttribute(false) , Ch.Elca.Iiop.Idl.StringValueAttribute()] string[] clients);
        #endregion
    }
    #endregion
}
namespace garvito.ru.Notification.StateControl_package {

    #region EDirective

    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/StateControl/EDirective:1.0")]
    [Ch.Elca.Iiop.Idl.IdlEnumAttribute()]
    [System.Serializable()]
    public enum EDirective {
        /// <summary>
        /// The ordinals are NEUTRAL = 0, OFF = 1 and ON = 2, and DIRECTIVE_ALLOW shares ON's value
        /// of 2.
        /// </summary>
        NEUTRAL,
        OFF,
        ON,
        // Names 044's Disposables uses: allow (on) and no directive (neutral)
        DIRECTIVE_NONE = NEUTRAL, DIRECTIVE_ALLOW = ON,
    }
    #endregion

    #region EPriority

    [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/Notification/StateControl/EPriority:1.0")]
    [Ch.Elca.Iiop.Idl.IdlEnumAttribute()]
    [System.Serializable()]
    public enum EPriority {
        /// <summary>
        /// The ordinals are DEFAULT_STATE = 0, DAEMON = 1 and USER = 2; comparing them numerically
        /// puts USER above DAEMON.
        /// </summary>
        DEFAULT_STATE,
        DAEMON,
        USER,
        // Names 044 uses: a host's own requests (a user's, as the client's default), a PTZ patrol mode
        // (below a user's).
        PRIORITY_NORMAL = USER,
        /// <summary>
        /// ePR_MEDIUM is the same value as DAEMON (1), and PRIORITY_NORMAL is the same as USER (2).
        /// </summary>
        ePR_MEDIUM = DAEMON,
    }
    #endregion
}
