/*
 * IDL constant held in ConstVal; 2 is one bit, apart from the other EF_ values 1 and 4.
 */
namespace garvito.ru.MMSS.ExportService {

  	using System;
  	
  	using Ch.Elca.Iiop.Idl;
  	
	#pragma warning disable 1591
	
	
	[RepositoryIDAttribute("IDL:garvito.ru/MMSS/ExportService/EF_CLOUD_EXPORT:1.0")]
	public sealed class EF_CLOUD_EXPORT : Ch.Elca.Iiop.Idl.IIdlEntity {
		public const System.Int32 ConstVal = 2;
		private EF_CLOUD_EXPORT(){}
	}
}
