// SecurityManager types the business layer (044 SecurityConverter, UserSession, SecurityInfoProvider) uses
// and no file declared: a role's restrictions (named limits), the LDAP search mode, and the SearchTypes
// modules SecurityInfoProvider imports (it names none of their types).
namespace garvito.ru.InfraServer.SecurityManager {
  using System;
  using System.Runtime.InteropServices;
  using Ch.Elca.Iiop.Idl;

  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SLimit:1.0")]
  public struct SLimit : IIdlEntity {

    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string name;

    [ExplicitSerializationOrderNr(1)]
    public long value;

    public SLimit(string name, long value) {
      this.name = name;
      this.value = value;
    }
  }

  [Serializable]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [IdlStruct]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/SRestrictions:1.0")]
  public struct SRestrictions : IIdlEntity {

    [ExplicitSerializationOrderNr(0)]
    [IdlSequence(0)]
    public SLimit[] limits;

    public SRestrictions(SLimit[] limits) {
      this.limits = limits;
    }
  }

  [Serializable]
  [IdlEnum]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SecurityManager/ELDAPSearchMode:1.0")]
  public enum ELDAPSearchMode {
    AUTOMATIC = 0,
  }

  namespace SearchTypes {
    namespace generic { }
    namespace user { }
  }
}
