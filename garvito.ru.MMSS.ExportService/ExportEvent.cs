/*
 * IDL struct that pairs an event Id with a full ExportDescriptor and an Agent string, marshalled
 * in the order Id, Descriptor, Agent.
 */
namespace garvito.ru.MMSS.ExportService {

  	using System;
  	
  	using Ch.Elca.Iiop.Idl;
  	
  	using garvito.ru.Notification;
  	
	#pragma warning disable 1591
	
	
	[RepositoryIDAttribute("IDL:garvito.ru/MMSS/ExportService/ExportEvent:1.0")]
	[Serializable]
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	[IdlStructAttribute()]
	[ExplicitSerializationOrdered()]
	public struct ExportEvent : Ch.Elca.Iiop.Idl.IIdlEntity {
		[ExplicitSerializationOrderNr(0)]
		public garvito.ru.Notification.Guid Id;
		
		[ExplicitSerializationOrderNr(1)]
		public garvito.ru.MMSS.ExportService.ExportDescriptor Descriptor;
		
		/// <summary>
		/// WideChar(false) sends Agent as a narrow IDL string, not as a wstring.
		/// </summary>
		[WideCharAttribute(false)]
		[StringValueAttribute()]
		[ExplicitSerializationOrderNr(2)]
		public String Agent;
		
		/// <summary>
		/// Descriptor is a struct and is copied on assignment, but its arrays stay shared with the
		/// caller's copy.
		/// </summary>
		public ExportEvent(garvito.ru.Notification.Guid Id, garvito.ru.MMSS.ExportService.ExportDescriptor Descriptor, String Agent) {
			this.Id = Id;
			this.Descriptor = Descriptor;
			this.Agent = Agent;
		}
	}
}
