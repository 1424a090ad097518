/*
 * IDL struct describing one export, which IIOP.NET marshals in the field order fixed by
 * ExplicitSerializationOrderNr 0 to 5. Renumbering or reordering these numbers changes the wire
 * layout that the remote side expects. ExportFlags and ResultState are plain Int32 fields, and
 * nothing in this struct checks which values they hold.
 */
namespace garvito.ru.MMSS.ExportService {

  	using System;
  	
  	using Ch.Elca.Iiop.Idl;
  	
  	using garvito.ru.ORM;
  	
  	using garvito.ru.MMSS.Export;
  	
	#pragma warning disable 1591
	
	
	[RepositoryIDAttribute("IDL:garvito.ru/MMSS/ExportService/ExportDescriptor:1.0")]
	[Serializable]
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	[IdlStructAttribute()]
	[ExplicitSerializationOrdered()]
	public struct ExportDescriptor : Ch.Elca.Iiop.Idl.IIdlEntity {
		[ExplicitSerializationOrderNr(0)]
		public RemoteInitiator Client;
		
		[ExplicitSerializationOrderNr(1)]
		public System.Int32 ExportFlags;
		
		/// <summary>
		/// IdlSequence(0) marks an unbounded IDL sequence, and the same holds for SessionSetting
		/// and YieldFiles.
		/// </summary>
		[IdlSequence(0)]
		[ExplicitSerializationOrderNr(2)]
		public MMContext[] Contexts;
		
		[IdlSequence(0)]
		[ExplicitSerializationOrderNr(3)]
		public Setting[] SessionSetting;
		
		[IdlSequence(0)]
		[ExplicitSerializationOrderNr(4)]
		public YieldFile[] YieldFiles;
		
		[ExplicitSerializationOrderNr(5)]
		public System.Int32 ResultState;
		
		/// <summary>
		/// Copies array references, not contents, so the struct shares its arrays with the caller.
		/// </summary>
		public ExportDescriptor(RemoteInitiator Client, Int32 ExportFlags, MMContext[] Contexts, Setting[] SessionSetting, YieldFile[] YieldFiles, Int32 ResultState) {
			this.Client = Client;
			this.ExportFlags = ExportFlags;
			this.Contexts = Contexts;
			this.SessionSetting = SessionSetting;
			this.YieldFiles = YieldFiles;
			this.ResultState = ResultState;
		}
	}
}
