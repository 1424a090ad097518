/*
 * Declares three user exceptions nested under Storage: AccessDenied, AuthorizationError and
 * TryLater. None carries fields of its own, so a peer tells them apart only by repository id. Each
 * follows the same ISerializable pattern of GetObjectData plus a protected deserialization
 * constructor. In the contracts shown, TryLater is the one listed by ThrowsIdlException, on
 * ResetPrerecordings.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS.Storage_package{
 [System.Serializable()]
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Storage/AccessDenied:1.0")]
 [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]public class AccessDenied : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
   base.GetObjectData(info, context);
  }
  protected AccessDenied(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
  }
 public AccessDenied () : base() {}
}
}
namespace garvito.ru.MMSS.Storage_package{
 [System.Serializable()]
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Storage/AuthorizationError:1.0")]
 [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]public class AuthorizationError : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
   base.GetObjectData(info, context);
  }
  /// <summary>
  /// .NET serialization uses this constructor to rebuild the exception; it adds nothing to what the
  /// base class restores.
  /// </summary>
  protected AuthorizationError(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
  }
 public AuthorizationError () : base() {}
}
}
namespace garvito.ru.MMSS.Storage_package{
 [System.Serializable()]
 [Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/Storage/TryLater:1.0")]
 [Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]public class TryLater : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
   base.GetObjectData(info, context);
  }
  protected TryLater(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
  }
 public TryLater () : base() {}
}
}
