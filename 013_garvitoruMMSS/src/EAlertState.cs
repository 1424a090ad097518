/*
 * The MMSS detector event phase, which no part declares; 043's detector condition and 044's event converters
 * name it. It travels by ordinal: the other names the callers use stand for the same four phases.
 */
using System;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.MMSS
{
    [IdlEnum, Serializable, RepositoryID("IDL:garvito.ru/MMSS/EAlertState:1.0")]
    public enum EAlertState
    {
        /// <summary>A one-off event with no phases.</summary>
        ESUNDEFINED = 0, AlertNormal = ESUNDEFINED,
        ESSTART = 1, Begin = ESSTART, alsActive = ESSTART, EAlertState_Start = ESSTART,
        ESDURING = 2, EAlertState_Aggregated = ESDURING,
        ESTOP = 3, EAlertState_Finish = ESTOP
    }
}
