/*
 * Declares the client-side IIOP.NET mapping of a CORBA registration-helper interface together with
 * the enums, structs and user exceptions it exchanges. Each type carries an IDL repository ID, and
 * the struct and exception fields carry explicit serialization order numbers. IIOP.NET uses these
 * to marshal calls, and the server's IDL has to agree with them. A typical caller binds a token,
 * checks whether the domain is bound, reads the ConnectionInfo (which embeds a ProxyInfo) and can
 * push new proxy settings or a new cloud URL.
 */
using System;
using System.Runtime.InteropServices;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop;
namespace garvito.ru.CloudClient {
  /// <summary>
  /// The repository ID identifies this interface on the wire, so changing it stops the client from
  /// matching the server's object.
  /// </summary>
  [RepositoryIDAttribute("IDL:garvito.ru/CloudClient/RegHelper:1.0")]
  [Ch.Elca.Iiop.Idl.InterfaceType(IdlTypeInterface.ConcreteInterface)]
  public interface RegHelper : IIdlEntity {
    /// <summary>
    /// Bind declares no user exception, so its outcome arrives only as an EDomainOperationResult
    /// value.
    /// </summary>
    [FromIdlName(@"Bind")]
    EDomainOperationResult Bind(
      [StringValue]
      [WideChar(false)]
      string token);
    
    [FromIdlName(@"IsDomainBound")]
    [ThrowsIdlException(typeof(InternalError))]
    bool IsDomainBound();
    
    /// <summary>
    /// Callers have to handle NotFound as well as InternalError, since either can be raised here.
    /// </summary>
    [ThrowsIdlException(typeof(NotFound))]
    [FromIdlName(@"GetConnectionInfo")]
    [ThrowsIdlException(typeof(InternalError))]
    ConnectionInfo GetConnectionInfo();
    
    /// <summary>
    /// UpdateProxySettings declares no user exception and reports its outcome only through the
    /// returned bool.
    /// </summary>
    [FromIdlName(@"UpdateProxySettings")]
    bool UpdateProxySettings(
      ProxyInfo info);
    
    [FromIdlName(@"GetCloudUrl")]
    [return: StringValue]
    [return: WideChar(false)]
    [ThrowsIdlException(typeof(InternalError))]
    string GetCloudUrl();
    
    [FromIdlName(@"Unbind")]
    EDomainOperationResult Unbind();
    
    // 044 CloudClient sets the cloud's address.
    [FromIdlName(@"UpdateCloudUrl")]
    [ThrowsIdlException(typeof(InternalError))]
    void UpdateCloudUrl(
      [StringValue]
      [WideChar(false)]
      string cloudUrl);
  }
}
namespace garvito.ru.CloudClient {
  /// <summary>
  /// The numeric values are what travel on the wire. An alias equals its DR_ value, so a reply of 3
  /// compares equal to InvalidToken, while DR_INTERNAL_ERROR (2) has no alias.
  /// </summary>
  [IdlEnum]
  [RepositoryID("IDL:garvito.ru/CloudClient/EDomainOperationResult:1.0")]
  [Serializable]
  public enum EDomainOperationResult : int {
    DR_OK = 0,
    DR_ALREADY = 1,
    DR_INTERNAL_ERROR = 2,
    DR_CLOUD_ERROR = 3,
    // Names 044 CloudClient uses: bound, bound already, the cloud refused the token.
    Success = DR_OK,
    AlreadyDone = DR_ALREADY,
    InvalidToken = DR_CLOUD_ERROR
  }
  [IdlEnum]
  [RepositoryID("IDL:garvito.ru/CloudClient/EProxyType:1.0")]
  [Serializable]
  public enum EProxyType : int {
    /// <summary>
    /// PT_SOCKS5 (3) has no alias, so only its DR-style name refers to it.
    /// </summary>
    PT_NONE = 0,
    PT_HTTP = 1,
    PT_HTTPS = 2,
    PT_SOCKS5 = 3,
    // Names 044 CloudClient uses: no proxy, a fixed (HTTP) proxy, a web (HTTPS) proxy; an undefined
    // proxy type is sent as none.
    None = PT_NONE,
    Static = PT_HTTP,
    Web = PT_HTTPS,
    Undefined = PT_NONE
  }
}
namespace garvito.ru.CloudClient {
  /// <summary>
  /// Fields are marshalled in their order numbers 0 to 4 rather than declaration order, so
  /// reordering or renumbering them breaks decoding against the server.
  /// </summary>
  [IdlStruct]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [RepositoryID("IDL:garvito.ru/CloudClient/ConnectionInfo:1.0")]
  [Serializable]
  public struct ConnectionInfo : IIdlEntity {
    public ConnectionInfo(
      string Id,
      byte[] Secret,
      string AuthToken,
      string CloudUrl,
      ProxyInfo ProxyInfo) {
      this.Id = Id;
      this.Secret = Secret;
      this.AuthToken = AuthToken;
      this.CloudUrl = CloudUrl;
      this.ProxyInfo = ProxyInfo;
    }
    
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string Id;
    /// <summary>
    /// Secret is raw bytes marshalled as an IDL sequence, not as a string.
    /// </summary>
    [IdlSequence(0L)]
    [ExplicitSerializationOrderNr(1)]
    public byte[] Secret;
    [WideChar(false)]
    [ExplicitSerializationOrderNr(2)]
    [StringValue]
    public string AuthToken;
    [StringValue]
    [ExplicitSerializationOrderNr(3)]
    [WideChar(false)]
    public string CloudUrl;
    /// <summary>
    /// The nested ProxyInfo is marshalled inline as the last member of this struct.
    /// </summary>
    [ExplicitSerializationOrderNr(4)]
    public ProxyInfo ProxyInfo;
  }
}
namespace garvito.ru.CloudClient {
  [IdlStruct]
  [StructLayout(LayoutKind.Auto)]
  [ExplicitSerializationOrdered]
  [RepositoryID("IDL:garvito.ru/CloudClient/ProxyInfo:1.0")]
  [Serializable]
  public struct ProxyInfo : IIdlEntity {
    public ProxyInfo(
      EProxyType Type,
      string Endpoint,
      string Login,
      string Password) {
      this.Type = Type;
      this.Endpoint = Endpoint;
      this.Login = Login;
      this.Password = Password;
    }
    
    /// <summary>
    /// The proxy type is sent as the enum's integer, so Undefined and None are indistinguishable
    /// once sent.
    /// </summary>
    [ExplicitSerializationOrderNr(0)]
    public EProxyType Type;
    [WideChar(false)]
    [ExplicitSerializationOrderNr(1)]
    [StringValue]
    public string Endpoint;
    [ExplicitSerializationOrderNr(2)]
    [StringValue]
    [WideChar(false)]
    public string Login;
    [StringValue]
    [ExplicitSerializationOrderNr(3)]
    [WideChar(false)]
    public string Password;
  }
}
namespace garvito.ru.CloudClient {
  /// <summary>
  /// InternalError carries one field, Reason, and several interface methods declare it as their
  /// failure.
  /// </summary>
  [Serializable]
  [RepositoryID("IDL:garvito.ru/CloudClient/InternalError:1.0")]
  [ExplicitSerializationOrdered]
  public class InternalError : AbstractUserException, IIdlEntity {
    // Constructor
    public InternalError() {
    }
    // Serialization constructor
    protected InternalError(
      System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context)
      : base(info, context) {
      // The key must match the one GetObjectData writes, otherwise deserialization cannot find the
      // value.
      Reason = (String)info.GetValue("Reason", typeof(String));
    }
    // GetObjectData
    public override void GetObjectData(
      System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info,context);
      info.AddValue("Reason", (Object)this.Reason, typeof(String));
    }
    // Attributes
    [ExplicitSerializationOrderNr(0)]
    [StringValue]
    [WideChar(false)]
    public string Reason;
  }
}
namespace garvito.ru.CloudClient {
  /// <summary>
  /// NotFound carries no data, so its type alone signals the condition to GetConnectionInfo
  /// callers.
  /// </summary>
  [Serializable]
  [ExplicitSerializationOrdered]
  [RepositoryID("IDL:garvito.ru/CloudClient/NotFound:1.0")]
  public class NotFound : AbstractUserException, IIdlEntity {
    // Constructor
    public NotFound() {
    }
    // Serialization constructor
    protected NotFound(
      System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context)
      : base(info, context) {
    }
    // GetObjectData
    public override void GetObjectData(
      System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info,context);
    }
  }
}
