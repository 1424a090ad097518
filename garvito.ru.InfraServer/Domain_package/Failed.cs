/*
 * The Domain interface's own exceptions, which Domain.cs names and no file declared; like the other
 * Failed exceptions here, each is told apart by its repository ID.
 */
using System;
using Ch.Elca.Iiop.Idl;
using System.Runtime.Serialization;

namespace garvito.ru.InfraServer.Domain_package {
	[Serializable]
	[RepositoryID("IDL:garvito.ru/InfraServer/Domain/Failed:1.0")]
	public class Failed : Ch.Elca.Iiop.AbstractUserException, IIdlEntity {
		public Failed() { }
		protected Failed(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	[RepositoryID("IDL:garvito.ru/InfraServer/Domain/UnknownNode:1.0")]
	public class UnknownNode : Ch.Elca.Iiop.AbstractUserException, IIdlEntity {
		public UnknownNode() { }
		protected UnknownNode(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
