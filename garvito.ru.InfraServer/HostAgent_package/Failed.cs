/*
 * Declares the exception an agent operation raises when it fails. It has no fields of its own, so
 * the repository ID alone tells it apart when marshalled.
 */
using System;
using Ch.Elca.Iiop.Idl;
using System.Runtime.Serialization;

namespace garvito.ru.InfraServer.HostAgent_package {
	[System.SerializableAttribute()]
	[Ch.Elca.Iiop.Idl.RepositoryID("IDL:garvito.ru/InfraServer/HostAgent/Failed:1.0")]
	[Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
	public class Failed: Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {

		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Used by .NET deserialization to rebuild what GetObjectData stored.
		/// </summary>
		protected Failed(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		public Failed() : base() {
		}
	}
}
