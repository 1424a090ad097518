/*
 * IDL struct for one file record: a local path, a cloud id, a timestamp range and a MIME type,
 * marshalled in field order 0 to 4.
 */
namespace garvito.ru.MMSS.ExportService {

  	using System;
  	
  	using Ch.Elca.Iiop.Idl;
  	
	#pragma warning disable 1591
	
	
	[RepositoryIDAttribute("IDL:garvito.ru/MMSS/ExportService/YieldFile:1.0")]
	[Serializable]
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	[IdlStructAttribute()]
	[ExplicitSerializationOrdered()]
	public struct YieldFile : Ch.Elca.Iiop.Idl.IIdlEntity {
		/// <summary>
		/// WideChar(true) sends LocalPath as an IDL wstring, so it can hold characters outside the
		/// narrow code set, unlike the other four fields.
		/// </summary>
		[WideCharAttribute(true)]
		[StringValueAttribute()]
		[ExplicitSerializationOrderNr(0)]
		public String LocalPath;
		
		[WideCharAttribute(false)]
		[StringValueAttribute()]
		[ExplicitSerializationOrderNr(1)]
		public String CloudId;
		
		/// <summary>
		/// MinTimestamp and MaxTimestamp travel as strings, and nothing here parses them or checks
		/// that Min comes before Max.
		/// </summary>
		[WideCharAttribute(false)]
		[StringValueAttribute()]
		[ExplicitSerializationOrderNr(2)]
		public String MinTimestamp;
		
		[WideCharAttribute(false)]
		[StringValueAttribute()]
		[ExplicitSerializationOrderNr(3)]
		public String MaxTimestamp;
		
		[WideCharAttribute(false)]
		[StringValueAttribute()]
		[ExplicitSerializationOrderNr(4)]
		public String MimeType;
		
		public YieldFile(String LocalPath, String CloudId, String MinTimestamp, String MaxTimestamp, String MimeType) {
			this.LocalPath = LocalPath;
			this.CloudId = CloudId;
			this.MinTimestamp = MinTimestamp;
			this.MaxTimestamp = MaxTimestamp;
			this.MimeType = MimeType;
		}
	}
}
