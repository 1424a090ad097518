/*
 * IDL constant held in ConstVal; 0 sets no bit, so ORing it into any flag value changes nothing.
 */
namespace garvito.ru.MMSS.ExportService {

  	using System;
  	
  	using Ch.Elca.Iiop.Idl;
  	
	#pragma warning disable 1591
	
	
	[RepositoryIDAttribute("IDL:garvito.ru/MMSS/ExportService/NONE:1.0")]
	public sealed class NONE : Ch.Elca.Iiop.Idl.IIdlEntity {
		public const System.Int32 ConstVal = 0;
		private NONE(){}
	}
}
