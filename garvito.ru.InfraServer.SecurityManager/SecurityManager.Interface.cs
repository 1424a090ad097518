/*
 * Declares the CORBA contract of a security service as IIOP.NET types: user exceptions, one remote
 * interface and an enum. Each type is tied by its RepositoryID to an IDL type name, so these
 * declarations must stay in step with the IDL the server implements. A client holds an
 * ISecurityManager reference and calls its operations over IIOP. The attributes on each parameter
 * decide how arguments and results are marshalled, and a failure declared in a
 * ThrowsIdlExceptionAttribute comes back as the matching exception class. The exception classes
 * also support .NET serialization, where GetObjectData writes keys and the protected constructor
 * reads the same keys back.
 */
namespace garvito.ru.InfraServer.SecurityManager { 

using System;

/// <summary>
/// AlreadyLogged has no fields, so its IDL form carries only the repository ID; of the operations
/// here, only AuthenticateEx declares it.
/// </summary>
[System.SerializableAttribute()]
[Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
[Ch.Elca.Iiop.Idl.RepositoryIDAttribute(@"IDL:garvito.ru/InfraServer/SecurityManager/AlreadyLogged:1.0")]
public class AlreadyLogged : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
    /// <summary>
    /// Adds nothing beyond the base data because the class has no fields of its own; any field
    /// added here must also be read back in the protected constructor under the same key.
    /// </summary>
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
    }
    /// <summary>
    /// Called by .NET serialization to rebuild the exception; the base constructor restores the
    /// state that the base GetObjectData wrote.
    /// </summary>
    protected AlreadyLogged(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
            base(info, context) {
    }
    
    public AlreadyLogged() {
    }
}

[System.SerializableAttribute()]
[Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
[Ch.Elca.Iiop.Idl.RepositoryIDAttribute(@"IDL:garvito.ru/InfraServer/SecurityManager/GetConfigFailed:1.0")]
public class GetConfigFailed : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
    /// <summary>
    /// Order number 0 puts this field first, and alone, in the marshalled exception body;
    /// StringValueAttribute with WideCharAttribute(false) sends it as an IDL string rather than a
    /// wstring.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    public string problem_description;
    /// <summary>
    /// The key "problem_description" must match the key read in the protected constructor, since
    /// SerializationInfo.GetValue throws SerializationException for a key it does not hold.
    /// </summary>
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
        info.AddValue("problem_description", ((object)(this.problem_description)), typeof(string));
    }
    protected GetConfigFailed(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
            base(info, context) {
        // A null written by GetObjectData is read back as null, so problem_description may be null
        // after deserialization.
        this.problem_description = ((string)(info.GetValue("problem_description", typeof(string))));
    }
    
    public GetConfigFailed() {
    }
}

[System.SerializableAttribute()]
[Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
[Ch.Elca.Iiop.Idl.RepositoryIDAttribute(@"IDL:garvito.ru/InfraServer/SecurityManager/SetConfigFailed:1.0")]
public class SetConfigFailed : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
    /// <summary>
    /// Field for field this matches GetConfigFailed; only the RepositoryID differs, and that ID is
    /// what tells the two apart on the wire.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    public string problem_description;
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
        info.AddValue("problem_description", ((object)(this.problem_description)), typeof(string));
    }
    protected SetConfigFailed(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
            base(info, context) {
        this.problem_description = ((string)(info.GetValue("problem_description", typeof(string))));
    }
    
    public SetConfigFailed() {
    }
}

[System.SerializableAttribute()]
[Ch.Elca.Iiop.Idl.ExplicitSerializationOrdered()]
[Ch.Elca.Iiop.Idl.RepositoryIDAttribute(@"IDL:garvito.ru/InfraServer/SecurityManager/SetPasswordFailed:1.0")]
public class SetPasswordFailed : Ch.Elca.Iiop.AbstractUserException, Ch.Elca.Iiop.Idl.IIdlEntity {
    /// <summary>
    /// Both SetPasswords and SetPasswordsEx declare this exception, with the same single
    /// narrow-string field as the config failures.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ExplicitSerializationOrderNr(0)]
    [Ch.Elca.Iiop.Idl.StringValueAttribute()]
    [Ch.Elca.Iiop.Idl.WideCharAttribute(false)]
    public string problem_description;
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
        info.AddValue("problem_description", ((object)(this.problem_description)), typeof(string));
    }
    protected SetPasswordFailed(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
            base(info, context) {
        this.problem_description = ((string)(info.GetValue("problem_description", typeof(string))));
    }
    
    public SetPasswordFailed() {
    }
}

/// <summary>
/// ConcreteInterface maps this to an ordinary IDL interface, so clients hold a remote object
/// reference and each call is a remote request. The operation name used on the wire comes from
/// FromIdlNameAttribute, not from the C# method name.
/// </summary>
[Ch.Elca.Iiop.Idl.RepositoryIDAttribute(@"IDL:garvito.ru/InfraServer/SecurityManager/ISecurityManager:1.0")]
[Ch.Elca.Iiop.Idl.InterfaceTypeAttribute(Ch.Elca.Iiop.Idl.IdlTypeInterface.ConcreteInterface)]
public interface ISecurityManager : Ch.Elca.Iiop.Idl.IIdlEntity {
    
    /// <summary>
    /// Reading and writing use different types: GetConfig returns SConfig while SetConfig takes
    /// SConfigPacket, and each declares its own failure exception.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.GetConfigFailed))]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetConfig")]
    garvito.ru.InfraServer.SecurityManager.SConfig GetConfig();
    
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("SetConfig")]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.SetConfigFailed))]
    void SetConfig(garvito.ru.InfraServer.SecurityManager.SConfigPacket cp);
    
    /// <summary>
    /// IdlSequenceAttribute(0L) marks the returned array as an unbounded sequence. sinceIndex goes
    /// in and nextIndex comes out as the same narrow string type, next to an int maxCount; GetUsers
    /// and GetLDAPServers take the same three parameters.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.GetConfigFailed))]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetRoles")]
    garvito.ru.InfraServer.SecurityManager.SRole[] GetRoles([Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string sinceIndex, int maxCount, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] out string nextIndex);
    
    /// <summary>
    /// Unlike GetRoles, this returns one SUsersConfig struct rather than a sequence, and it takes
    /// rolesIndexes, an unbounded sequence of narrow strings, before the paging parameters.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.GetConfigFailed))]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetUsers")]
    garvito.ru.InfraServer.SecurityManager.SUsersConfig GetUsers([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)] [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string[] rolesIndexes, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string sinceIndex, int maxCount, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] out string nextIndex);
    
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.GetConfigFailed))]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetLDAPServers")]
    garvito.ru.InfraServer.SecurityManager.SLDAPServer[] GetLDAPServers([Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string sinceIndex, int maxCount, [Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] out string nextIndex);
    
    /// <summary>
    /// GetPolicies and GetCloudConfig take no arguments and, like the other read operations,
    /// declare only GetConfigFailed.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.GetConfigFailed))]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetPolicies")]
    garvito.ru.InfraServer.SecurityManager.SPoliciesConfig GetPolicies();
    
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.GetConfigFailed))]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetCloudConfig")]
    garvito.ru.InfraServer.SecurityManager.SCloudConfig GetCloudConfig();
    
    /// <summary>
    /// login is sent as an IDL wstring (WideCharAttribute(true)), unlike the token and session
    /// strings below, which are narrow. The result is an unbounded octet sequence, and no user
    /// exception is declared.
    /// </summary>
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("PreAuthenticate")]
    byte[] PreAuthenticate([Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string login);
    
    /// <summary>
    /// response and challenge are octet sequences, the same type PreAuthenticate returns. Only
    /// AuthFailed is declared here, so a caller that must tell locked, blocked or already-logged-in
    /// cases apart needs AuthenticateEx.
    /// </summary>
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.AuthFailed))]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("Authenticate")]
    byte[] Authenticate([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)] byte[] response, [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)] byte[] challenge, bool insecureToken);
    
    /// <summary>
    /// Takes the same inputs as Authenticate plus two out values. Out parameters are filled only on
    /// normal return, so when one of the four declared exceptions arrives, passwordTimeLeft and
    /// isPwdExpired hold no server value.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.AuthFailed))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.AlreadyLogged))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.UserLocked))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.IPBlocked))]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("AuthenticateEx")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    byte[] AuthenticateEx([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)] byte[] response, [Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)] byte[] challenge, bool insecureToken, out long passwordTimeLeft, out bool isPwdExpired);
    
    /// <summary>
    /// jwtToken is sent as a narrow string, and no user exception is declared; the result is an
    /// octet sequence, like the other authenticate calls.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("AuthenticateWithPublicKey")]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    byte[] AuthenticateWithPublicKey([Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string jwtToken);
    
    /// <summary>
    /// RenewSession and CloseSession return nothing and declare no user exceptions, so under this
    /// contract a caller learns of a failure only through a CORBA system exception raised by the
    /// ORB.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("RenewSession")]
    void RenewSession([Ch.Elca.Iiop.Idl.WideCharAttribute(false)] [Ch.Elca.Iiop.Idl.StringValueAttribute()] string sessionToken);
    
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("CloseSession")]
    void CloseSession([Ch.Elca.Iiop.Idl.WideCharAttribute(false)] [Ch.Elca.Iiop.Idl.StringValueAttribute()] string sessionToken);
    
    /// <summary>
    /// SetPasswords returns nothing, so a single SetPasswordFailed covers the whole sequence.
    /// SetPasswordsEx instead takes SUserPasswordEx entries and returns a sequence of
    /// SUserPasswordResult.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.SetPasswordFailed))]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("SetPasswords")]
    void SetPasswords([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)] garvito.ru.InfraServer.SecurityManager.SUserPassword[] passwords);
    
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.SetPasswordFailed))]
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("SetPasswordsEx")]
    garvito.ru.InfraServer.SecurityManager.SUserPasswordResult[] SetPasswordsEx([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)] garvito.ru.InfraServer.SecurityManager.SUserPasswordEx[] passwords);
    
    /// <summary>
    /// EnableGoogleAuth and DisableGoogleAuth each take and return unbounded sequences of their own
    /// request and result structs, and declare no user exceptions.
    /// </summary>
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("EnableGoogleAuth")]
    garvito.ru.InfraServer.SecurityManager.SEnableGoogleAuthResult[] EnableGoogleAuth([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)] garvito.ru.InfraServer.SecurityManager.SEnableGoogleAuth[] usersAuth);
    
    [return: Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("DisableGoogleAuth")]
    garvito.ru.InfraServer.SecurityManager.SDisableGoogleAuthResult[] DisableGoogleAuth([Ch.Elca.Iiop.Idl.IdlSequenceAttribute(0L)] garvito.ru.InfraServer.SecurityManager.SDisableGoogleAuth[] usersAuth);
    
    /// <summary>
    /// login is a wstring here, as in every operation that takes a login; the result is a single
    /// struct, and no exception is declared.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetTFAInfo")]
    garvito.ru.InfraServer.SecurityManager.SGetTFAInfoResult GetTFAInfo([Ch.Elca.Iiop.Idl.WideCharAttribute(true)] [Ch.Elca.Iiop.Idl.StringValueAttribute()] string login);
    
    /// <summary>
    /// The four declared exceptions arrive as distinct classes, so a caller can catch each one
    /// separately. verificationCode is a C# int, which maps to an IDL long.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.AuthBySecondFactorGeneralError))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.AuthBySecondFactorTfaNotEnable))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.AuthBySecondFactorTfaTypeMismatch))]
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.AuthBySecondFactorInvalidCode))]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("AuthenticateBySecondFactorGoogleAuth")]
    void AuthenticateBySecondFactorGoogleAuth([Ch.Elca.Iiop.Idl.WideCharAttribute(true)] [Ch.Elca.Iiop.Idl.StringValueAttribute()] string login, int verificationCode);
    
    /// <summary>
    /// CheckLogin and CheckPassword return void, so their outcome lies only in whether LoginTaken
    /// or PasswordWasInUse is raised.
    /// </summary>
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.LoginTaken))]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("CheckLogin")]
    void CheckLogin([Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(true)] string login, bool caseSensitive);
    
    [Ch.Elca.Iiop.Idl.ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.SecurityManager.PasswordWasInUse))]
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("CheckPassword")]
    void CheckPassword(garvito.ru.InfraServer.SecurityManager.SUserPassword password);
    
    /// <summary>
    /// Unlike GetRoles and GetLDAPServers, GetRoleById and GetLDAPServerById declare no user
    /// exceptions, and each takes a single narrow-string index.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetRoleById")]
    garvito.ru.InfraServer.SecurityManager.SRole GetRoleById([Ch.Elca.Iiop.Idl.WideCharAttribute(false)] [Ch.Elca.Iiop.Idl.StringValueAttribute()] string index);
    
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("GetLDAPServerById")]
    garvito.ru.InfraServer.SecurityManager.SLDAPServer GetLDAPServerById([Ch.Elca.Iiop.Idl.WideCharAttribute(false)] [Ch.Elca.Iiop.Idl.StringValueAttribute()] string index);
    
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("IsUserLoggedIn")]
    bool IsUserLoggedIn([Ch.Elca.Iiop.Idl.WideCharAttribute(true)] [Ch.Elca.Iiop.Idl.StringValueAttribute()] string login);
    
    /// <summary>
    /// publicKey is sent as a narrow string, and the operation declares no user exception.
    /// </summary>
    [Ch.Elca.Iiop.Idl.FromIdlNameAttribute("SetCloudPublicKey")]
    void SetCloudPublicKey([Ch.Elca.Iiop.Idl.StringValueAttribute()] [Ch.Elca.Iiop.Idl.WideCharAttribute(false)] string publicKey);
}

/// <summary>
/// IdlEnumAttribute maps this to an IDL enum, which is marshalled by its ordinal. Only the values 0
/// and 1 exist, so the two alias names add no members on the wire.
/// </summary>
[System.SerializableAttribute()]
[Ch.Elca.Iiop.Idl.RepositoryIDAttribute(@"IDL:garvito.ru/InfraServer/SecurityManager/ModificationMethod:1.0")]
[Ch.Elca.Iiop.Idl.IdlEnumAttribute()]
public enum ModificationMethod {
    
    MM_KEEP_UNCHANGED = 0,
    
    MM_OVERWRITE_DATA = 1,
    
    // 044 SecurityConverter replaces the password policies and IP filters it holds, and "adds" an
    // empty cloud public key, which it does not hold: that one must stay as it is.
    REPLACE = MM_OVERWRITE_DATA,
    /// <summary>
    /// ADD has the value 0 and REPLACE the value 1, so a receiver cannot tell ADD from
    /// MM_KEEP_UNCHANGED. Enum.ToString on a shared value may return either name, so compare these
    /// by value, not by name.
    /// </summary>
    ADD = MM_KEEP_UNCHANGED,
}


}
