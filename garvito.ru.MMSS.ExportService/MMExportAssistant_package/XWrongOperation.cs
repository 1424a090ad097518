/*
 * IDL user exception that MMExportAssistant operations can raise, carrying one narrow ErrorMessage
 * string.
 */
namespace garvito.ru.MMSS.ExportService.MMExportAssistant_package {

  	using System;
  	
  	using Ch.Elca.Iiop.Idl;
  	
	#pragma warning disable 1591
	
	
	[Serializable]
	[RepositoryIDAttribute("IDL:garvito.ru/MMSS/ExportService/MMExportAssistant/XWrongOperation:1.0")]
	[ExplicitSerializationOrdered()]
	public class XWrongOperation : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
		[WideCharAttribute(false)]
		[StringValueAttribute()]
		[ExplicitSerializationOrderNr(0)]
		public String ErrorMessage;
		
		/// <summary>
		/// Stores ErrorMessage under the key "ErrorMessage" after the base data; the protected
		/// constructor reads the same key, so both keys must match.
		/// </summary>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("ErrorMessage", ErrorMessage, typeof(System.String));
		}
		
		protected XWrongOperation(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info,context) {
			ErrorMessage = ((System.String) info.GetValue("ErrorMessage", typeof(System.String)));
		}
		
		/// <summary>
		/// Leaves ErrorMessage null until the caller sets it.
		/// </summary>
		public XWrongOperation() : base(){}
	}
}
