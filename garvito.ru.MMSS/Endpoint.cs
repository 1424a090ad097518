// The MMSS Endpoint interface that StorageEndpoint extends and StorageSource returns; no file declared it.
namespace garvito.ru.MMSS {
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Endpoint:1.0")]
 [Ch.Elca.Iiop.Idl.InterfaceType(Ch.Elca.Iiop.Idl.IdlTypeInterface.AbstractInterface)]public interface Endpoint : Ch.Elca.Iiop.Idl.IIdlEntity {
  // 044 ExportController destroys the endpoints it made.
  [Ch.Elca.Iiop.Idl.FromIdlName("Destroy")]
  void Destroy();
 }
}
