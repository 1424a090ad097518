/*
 * Flag set of camera access rights; every member except NoAccess is tagged with an operation id.
 */
using System;
using lorvivio.Attributes;

namespace lorvivio.Enums
{
    [Flags]
    public enum ECameraAccess
    {
        NoAccess = 0,
        [OperationId("{2AECDF47-CB54-4E41-8CEA-2DACE33A7565}")]
        MonitoringOnProtection = 1,
        [OperationId("{3875D759-7705-4435-ACD0-DB0AA93D65EE}")]
        Monitoring = 2,
        [OperationId("{556C3623-8F71-4827-B807-65B5F1C150F7}")]
        Archive = 8,
        [OperationId("{D7651AE4-C6B2-4EBD-8176-8D0765DC4FBE}")]
        MonitoringArchiveManage = 16,
        /// <summary>
        /// FullAccess is 31, but 1|2|8|16 is only 27, so FullAccess also sets value 4, which no
        /// member names.
        /// </summary>
        [OperationId("{073CA584-E3AF-4846-8007-DF30B76A56BA}")]
        FullAccess = 31
    }
}
