/*
 * Orders reader priorities from ERP_Low (0) to ERP_High (2); the alias eEndpointReaderPriotityHigh
 * equals ERP_High, so it also sends 2 on the wire.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS{
	[Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/EEndpointReaderPriority:1.0")]	[Ch.Elca.Iiop.Idl.IdlEnum()]	[System.Serializable()]	public enum EEndpointReaderPriority{ERP_Low, ERP_Mid, ERP_High,
		// 044 ArchiveIterator reads an archive at high priority.
		eEndpointReaderPriotityHigh = ERP_High }
}
