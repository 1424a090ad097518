/*
 * IDL constant held in ConstVal; 1 is the lowest bit among the ER_ values 1, 2 and 4.
 */
namespace garvito.ru.MMSS.ExportService {

  	using System;
  	
  	using Ch.Elca.Iiop.Idl;
  	
	#pragma warning disable 1591
	
	
	[RepositoryIDAttribute("IDL:garvito.ru/MMSS/ExportService/ER_LOCAL_FAILURE:1.0")]
	public sealed class ER_LOCAL_FAILURE : Ch.Elca.Iiop.Idl.IIdlEntity {
		public const System.Int32 ConstVal = 1;
		private ER_LOCAL_FAILURE(){}
	}
}
