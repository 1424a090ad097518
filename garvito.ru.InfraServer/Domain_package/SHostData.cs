using System;

namespace garvito.ru.InfraServer.Domain_package
{
#if ! UseExplicitStructConstructor
	// helper constructors
	[System.SerializableAttribute()]
	[Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/Domain/SHostData:1.0")]
	[Ch.Elca.Iiop.Idl.IdlStruct()]
	[Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	public struct SHostData: Ch.Elca.Iiop.Idl.IIdlEntity {
		[Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
		[Ch.Elca.Iiop.Idl.StringValue()]
		[Ch.Elca.Iiop.Idl.WideChar(false)]
		public string HostName;

		[Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
		[Ch.Elca.Iiop.Idl.ObjectIdlType(Ch.Elca.Iiop.Idl.IdlTypeObject.Any)]
		public object Data;

		public SHostData(string HostName, object Data) {
			this.HostName = HostName;
			this.Data = Data;
		}

	}
#else
	// expl version with constructor
	[System.SerializableAttribute()]
	[Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/Domain/SHostData:1.0")]
	[Ch.Elca.Iiop.Idl.IdlStruct()]
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	[Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
	public struct SHostData: Ch.Elca.Iiop.Idl.IIdlEntity {
		public SHostData(string HostName, object Data) {
			this.HostName = HostName;
			this.Data = Data;
		}

		[Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
		[Ch.Elca.Iiop.Idl.StringValue()]
		[Ch.Elca.Iiop.Idl.WideChar(false)]
		public string HostName;
		[Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
		[Ch.Elca.Iiop.Idl.ObjectIdlType(Ch.Elca.Iiop.Idl.IdlTypeObject.Any)]
		public object Data;

	}
#endif
}
