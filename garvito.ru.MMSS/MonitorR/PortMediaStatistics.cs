// MMSS type that 021's FakeMonitorController returns and no file declared: a port's media
// statistics. No caller reads a member of it, so it declares none.
namespace garvito.ru.MMSS.MonitorR {
  [System.Serializable]
  [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/MonitorR/PortMediaStatistics:1.0")]
  [Ch.Elca.Iiop.Idl.IdlStructAttribute]
  public struct PortMediaStatistics : Ch.Elca.Iiop.Idl.IIdlEntity {
  }
}
