/*
 * InfraServer types that HostAgent.cs, ConfigManager.cs and the file browser name and no file declared:
 * the blob iterator that backups travel in (the Global module's managers are in Global.cs). Its operations
 * come in with the parts that call them.
 */
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.InfraServer {
	[RepositoryID("IDL:garvito.ru/InfraServer/BlobIterator:1.0")]
	[InterfaceType(IdlTypeInterface.ConcreteInterface)]
	public interface BlobIterator : IIdlEntity { }
}
