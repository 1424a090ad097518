/*
 * SecurityManager IDL types that 044's SecurityConverter names and no file of this part declares: a role's
 * restrictions (named limits) and how an LDAP server is searched.
 */
using System;
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.InfraServer.SecurityManager
{
    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/InfraServer/SecurityManager/SLimit:1.0")]
    public struct SLimit : IIdlEntity
    {
        public string name;
        public long value;
    }

    [Serializable, IdlStruct, RepositoryID("IDL:garvito.ru/InfraServer/SecurityManager/SRestrictions:1.0")]
    public struct SRestrictions : IIdlEntity
    {
        public SLimit[] limits;
        public SRestrictions(SLimit[] limits) { this.limits = limits; }
    }

    [Serializable, IdlEnum, RepositoryID("IDL:garvito.ru/InfraServer/SecurityManager/ELDAPSearchMode:1.0")]
    public enum ELDAPSearchMode { AUTOMATIC, MANUAL }
}
