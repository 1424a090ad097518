using System;

namespace garvito.ru.InfraServer
{
#if ! UseExplicitStructConstructor
	// helper constructors
	[System.SerializableAttribute()]
	[Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/InstallPackageInfo:1.0")]
	[Ch.Elca.Iiop.Idl.IdlStruct()]
	[Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	public struct InstallPackageInfo: Ch.Elca.Iiop.Idl.IIdlEntity {
		[Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
		[Ch.Elca.Iiop.Idl.StringValue()]
		[Ch.Elca.Iiop.Idl.WideChar(false)]
		public string OsSysName;

		[Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
		[Ch.Elca.Iiop.Idl.StringValue()]
		[Ch.Elca.Iiop.Idl.WideChar(false)]
		public string OsVersion;

		[Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
		[Ch.Elca.Iiop.Idl.StringValue()]
		[Ch.Elca.Iiop.Idl.WideChar(false)]
		public string OsMachine;

		[Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
		[Ch.Elca.Iiop.Idl.StringValue()]
		[Ch.Elca.Iiop.Idl.WideChar(false)]
		public string InstallType;

		public InstallPackageInfo(string OsSysName, string OsVersion, string OsMachine, string InstallType) {
			this.OsSysName = OsSysName;
			this.OsVersion = OsVersion;
			this.OsMachine = OsMachine;
			this.InstallType = InstallType;
		}

	}
#else
	// expl version with constructor
	[System.SerializableAttribute()]
	[Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/InstallPackageInfo:1.0")]
	[Ch.Elca.Iiop.Idl.IdlStruct()]
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	[Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
	public struct InstallPackageInfo: Ch.Elca.Iiop.Idl.IIdlEntity {
		public InstallPackageInfo(string OsSysName, string OsVersion, string OsMachine, string InstallType) {
			this.OsSysName = OsSysName;
			this.OsVersion = OsVersion;
			this.OsMachine = OsMachine;
			this.InstallType = InstallType;
		}

		[Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
		[Ch.Elca.Iiop.Idl.StringValue()]
		[Ch.Elca.Iiop.Idl.WideChar(false)]
		public string OsSysName;
		[Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(1)]
		[Ch.Elca.Iiop.Idl.StringValue()]
		[Ch.Elca.Iiop.Idl.WideChar(false)]
		public string OsVersion;
		[Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(2)]
		[Ch.Elca.Iiop.Idl.StringValue()]
		[Ch.Elca.Iiop.Idl.WideChar(false)]
		public string OsMachine;
		[Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(3)]
		[Ch.Elca.Iiop.Idl.StringValue()]
		[Ch.Elca.Iiop.Idl.WideChar(false)]
		public string InstallType;

	}
#endif
}
