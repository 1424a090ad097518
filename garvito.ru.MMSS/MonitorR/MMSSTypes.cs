// MMSS types that MonitorR names and no file declared: the breakpoint handler and the port's network transport
// (its members: those 044's NetworkTransportMapping and SourceToMonitorBinding send).
namespace garvito.ru.MMSS {
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/GroupEventHandler:1.0")]
  [Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
  public interface GroupEventHandler : Ch.Elca.Iiop.Idl.IIdlEntity {
  }

  [System.Serializable]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/ENetworkTransport:1.0")]
  [Ch.Elca.Iiop.Idl.IdlEnumAttribute()]
  public enum ENetworkTransport {
    IPTP_NONE,
    ENCell,
    ENSatellite,
    ENLeased,
    ENOther
  }
}
