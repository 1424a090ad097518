/*
 * The MMSS sink endpoint, which no file declared: 044's audio notifiers connect a sound source to a speaker
 * through it, keep the connection alive and ask whether the speaker is busy.
 */
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.MMSS {
 [RepositoryID("IDL:garvito.ru/MMSS/SinkEndpoint:1.0")]
 [InterfaceType(IdlTypeInterface.AbstractInterface)]public interface SinkEndpoint : IIdlEntity, garvito.ru.MMSS.Endpoint {
  [FromIdlName("KeepAliveMilliseconds")]
  int KeepAliveMilliseconds {[FromIdlName("_get_KeepAliveMilliseconds")]get;}
  [FromIdlName("ConnectByNameRef")]
  int ConnectByNameRef([StringValue()][WideChar(false)]string sourceEndpoint, int priority);
  [FromIdlName("KeepAlive")]
  void KeepAlive(int connection);
  [FromIdlName("Disconnect")]
  void Disconnect(int connection);
  [FromIdlName("isBusy")]
  bool isBusy(int priority);
 }
}
