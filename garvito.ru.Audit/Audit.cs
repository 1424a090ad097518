/*
 * The garvito.ru.Audit IDL module, which no part declares: the kinds of audit events that 043's AuditEvent
 * and 044's audit macro condition carry. The rest of the module comes in with the parts that use it.
 */
using System;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.Audit
{
    [IdlEnum, Serializable, RepositoryID("IDL:garvito.ru/Audit/AuditEventType:1.0")]
    public enum AuditEventType
    {
        /// <summary>Any event (a condition that matches every kind).</summary>
        Any,
        COMMENT_ADD
    }
}
