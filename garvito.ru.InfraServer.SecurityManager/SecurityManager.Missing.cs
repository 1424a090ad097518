/*
 * SecurityManager IDL types that 044's SecurityConverter names and no file of this part declares: a role's
 * restrictions (named limits) and how an LDAP server is searched; and the SearchTypes modules that
 * SecurityInfoProvider imports (it names none of their types).
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.InfraServer.SecurityManager
{
    [Serializable, StructLayout(LayoutKind.Auto), ExplicitSerializationOrdered, IdlStruct]
    [RepositoryID("IDL:garvito.ru/InfraServer/SecurityManager/SLimit:1.0")]
    public struct SLimit : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0), StringValue, WideChar(false)]
        public string name;
        [ExplicitSerializationOrderNr(1)]
        public long value;
        public SLimit(string name, long value) { this.name = name; this.value = value; }
    }

    [Serializable, StructLayout(LayoutKind.Auto), ExplicitSerializationOrdered, IdlStruct]
    [RepositoryID("IDL:garvito.ru/InfraServer/SecurityManager/SRestrictions:1.0")]
    public struct SRestrictions : IIdlEntity
    {
        [ExplicitSerializationOrderNr(0), IdlSequence(0)]
        public SLimit[] limits;
        public SRestrictions(SLimit[] limits) { this.limits = limits; }
    }

    [Serializable, IdlEnum, RepositoryID("IDL:garvito.ru/InfraServer/SecurityManager/ELDAPSearchMode:1.0")]
    public enum ELDAPSearchMode { AUTOMATIC, MANUAL }

    namespace SearchTypes
    {
        namespace generic { }
        namespace user { }
    }
}
