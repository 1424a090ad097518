/*
 * Declares ConnectionError, a CORBA user exception with no data fields that the peer matches by
 * its repository id.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS.Storage_package{
 [System.Serializable()]
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Storage/ConnectionError:1.0")]
 [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]public class ConnectionError : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
   base.GetObjectData(info, context);
  }
  /// <summary>
  /// Deserialization constructor paired with GetObjectData; the class adds no fields, so both only
  /// pass through to AbstractUserException.
  /// </summary>
  protected ConnectionError(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
  }
 public ConnectionError () : base() {}
}
}
