/*
 * Extends Endpoint with Seek, which takes a start time as a narrow string together with an
 * EStartPosition; GetBlockReaderEndpoint returns the plain Endpoint, which has no Seek.
 */
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS{
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/StorageEndpoint:1.0")]
 [Ch.Elca.Iiop.Idl.InterfaceType(Ch.Elca.Iiop.Idl.IdlTypeInterface.AbstractInterface)]public interface StorageEndpoint : Ch.Elca.Iiop.Idl.IIdlEntity, garvito.ru.MMSS.Endpoint {
		[Ch.Elca.Iiop.Idl.FromIdlName("Seek")]
		void Seek([Ch.Elca.Iiop.Idl.StringValue()][Ch.Elca.Iiop.Idl.WideChar(false)]string beginTime, garvito.ru.MMSS.EStartPosition startPos, int Mode, int sessionId);
 }
}
