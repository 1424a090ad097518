/*
 * IDL constant held in ConstVal; 4 is one bit, so it can be ORed with EF_LOCAL_EXPORT 1 and
 * EF_CLOUD_EXPORT 2.
 */
namespace garvito.ru.MMSS.ExportService {

  	using System;
  	
  	using Ch.Elca.Iiop.Idl;
  	
	#pragma warning disable 1591
	
	
	[RepositoryIDAttribute("IDL:garvito.ru/MMSS/ExportService/EF_DELETE_LOCAL_FILES:1.0")]
	public sealed class EF_DELETE_LOCAL_FILES : Ch.Elca.Iiop.Idl.IIdlEntity {
		public const System.Int32 ConstVal = 4;
		private EF_DELETE_LOCAL_FILES(){}
	}
}
