/*
 * InfraServer types that HostAgent.cs, ConfigManager.cs and the file browser name and no file declared:
 * the blob iterator that backups travel in (the Global module's managers are in Global.cs). Its operations
 * come in with the parts that call them.
 */
using Ch.Elca.Iiop.Idl;

namespace garvito.ru.InfraServer {
	[RepositoryID("IDL:garvito.ru/InfraServer/BlobIterator:1.0")]
	[InterfaceType(IdlTypeInterface.ConcreteInterface)]
	public interface BlobIterator : IIdlEntity {
		// 044 Root.GetInstallPackage reads the blob's length and hash, then its content in chunks, then
		// destroys the iterator.
		[FromIdlName("GetInfo")]
		void GetInfo(out long length,
			[StringValue][WideChar(false)] out string hash,
			[StringValue][WideChar(false)] out string hashAlgo);

		[FromIdlName("GetContent")]
		[return: IdlSequence(0)]
		byte[] GetContent(long offset, int size);

		[FromIdlName("Destroy")]
		void Destroy();
	}
}
