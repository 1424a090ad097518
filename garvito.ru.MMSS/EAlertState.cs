/*
 * The MMSS detector event phase, which no part declares; 043's detector condition and 044's event converters
 * name it. It travels by ordinal: the other names the callers use stand for the same four phases (044 ServerSide:
 * AT_NONE an event with no phase, AlertOn/AlertOff a detector's start and end, RAISED the start an alert copies).
 */
using System;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.MMSS
{
    [IdlEnum, Serializable, RepositoryID("IDL:garvito.ru/MMSS/EAlertState:1.0")]
    public enum EAlertState
    {
        /// <summary>A one-off event with no phases.</summary>
        ESUNDEFINED = 0, AlertNormal = ESUNDEFINED, AT_NONE = ESUNDEFINED,
        ESSTART = 1, Begin = ESSTART, alsActive = ESSTART, EAlertState_Start = ESSTART, AlertOn = ESSTART, RAISED = ESSTART,
        ESDURING = 2, EAlertState_Aggregated = ESDURING,
        ESTOP = 3, EAlertState_Finish = ESTOP, AlertOff = ESTOP
    }

    /// <summary>The same phase as 044's EventReceiver reads it of a static object detector: between its start and
    /// its end the object waits out its time (those events it passes over).</summary>
    public enum EDetectionPhase
    {
        Waiting = EAlertState.ESDURING
    }
}
