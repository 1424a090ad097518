/*
 * Declares a remote CORBA interface mapped to C# for IIOP.NET, so a client calls these methods on
 * a proxy and each call is marshaled to the server as the IDL operation named in its FromIdlName
 * attribute. The methods cover license identity, leases, restrictions, status, key data and mode
 * checks. Leases follow a typed path: GetLease returns a LeaseInfo, and UpdateLease and Release
 * take that LeaseInfo back, each with an auth string passed by reference. The batch methods carry
 * arrays of the same types and split their results into two out arrays.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using Ch.Elca.Iiop.Services;
namespace garvito.ru.InfraServer {
  /// <summary>
  /// ConcreteInterface maps a non-abstract IDL interface, so callers hold object references to it.
  /// The repository id must match the server's IDL id exactly, or the proxy's type does not match
  /// the remote object.
  /// </summary>
  [InterfaceType(IdlTypeInterface.ConcreteInterface)]
  [RepositoryIDAttribute("IDL:garvito.ru/InfraServer/LicenseService:1.0")]
  public interface LicenseService : garvito.ru.InfraServer.Participant, Ch.Elca.Iiop.Idl.IIdlEntity {
    /// <summary>
    /// WideChar(false) with StringValue marshals the result as a narrow IDL string, not a wstring.
    /// The ThrowsIdlException attributes list the only user exceptions the client can decode from
    /// the reply.
    /// </summary>
    [FromIdlNameAttribute("GetLicenseID")]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.InvalidArgument))]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.LicenseFailed))]
    [return: WideCharAttribute(false)]
    [return: StringValueAttribute]
    System.String GetLicenseID();
    [FromIdlNameAttribute("GetProductType")]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.LicenseFailed))]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.InvalidArgument))]
    [return: StringValueAttribute]
    [return: WideCharAttribute(false)]
    System.String GetProductType();
    /// <summary>
    /// objectType travels as a narrow string and count as a 32-bit IDL long.
    /// </summary>
    [FromIdlNameAttribute("Probe")]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.ProbeFailed))]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.InvalidArgument))]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.LicenseFailed))]
    void Probe([WideCharAttribute(false)]    [StringValueAttribute] System.String objectType, int count);
    /// <summary>
    /// No exceptions are declared, so only CORBA system exceptions can reach the caller.
    /// </summary>
    [FromIdlNameAttribute("RegisterNodeOnRemote")]
    void RegisterNodeOnRemote([WideCharAttribute(false)]    [StringValueAttribute] System.String nodeName);
    /// <summary>
    /// IdlSequence(0) marks an unbounded IDL sequence, so the returned array may have any length,
    /// including zero.
    /// </summary>
    [FromIdlNameAttribute("GetRemoteRestrictions")]
    [return: IdlSequenceAttribute(0)]
    garvito.ru.InfraServer.LicenseService_package.Restriction[] GetRemoteRestrictions([WideCharAttribute(false)]    [StringValueAttribute] System.String nodeName);
    [FromIdlNameAttribute("GetLicenseRestrictions")]
    [return: IdlSequenceAttribute(0)]
    garvito.ru.InfraServer.LicenseService_package.Restriction[] GetLicenseRestrictions();
    /// <summary>
    /// auth is a ref parameter, which maps to IDL inout. The caller's value is sent, and the value
    /// in the reply replaces it in the caller's variable. The returned LeaseInfo is the value that
    /// UpdateLease and Release take.
    /// </summary>
    [FromIdlNameAttribute("GetLease")]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.InvalidArgument))]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.LicenseFailed))]
    garvito.ru.InfraServer.LicenseService_package.LeaseInfo GetLease([WideCharAttribute(false)]    [StringValueAttribute] System.String nodeName, [WideCharAttribute(false)]    [StringValueAttribute] System.String leaseName, [WideCharAttribute(false)]    [StringValueAttribute] System.String objectType, int count, [WideCharAttribute(false)]    [StringValueAttribute] ref System.String auth);
    /// <summary>
    /// Both out arrays are filled only from the reply. No user exceptions are declared, so results
    /// come back through acquired and declined rather than as LicenseFailed.
    /// </summary>
    [FromIdlNameAttribute("GetLeasesOnRemote")]
    void GetLeasesOnRemote([WideCharAttribute(false)]    [StringValueAttribute] System.String nodeName, [IdlSequenceAttribute(0)] garvito.ru.InfraServer.LicenseService_package.LeaseForAcquire[] leases, [IdlSequenceAttribute(0)] [WideCharAttribute(false)]    [StringValueAttribute] out System.String[] acquired, [IdlSequenceAttribute(0)] [WideCharAttribute(false)]    [StringValueAttribute] out System.String[] declined);
    /// <summary>
    /// The lease goes in by value, and the LeaseInfo in the reply is a new object. auth is inout,
    /// as in GetLease.
    /// </summary>
    [FromIdlNameAttribute("UpdateLease")]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.InvalidArgument))]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.LicenseFailed))]
    garvito.ru.InfraServer.LicenseService_package.LeaseInfo UpdateLease(garvito.ru.InfraServer.LicenseService_package.LeaseInfo lease, [WideCharAttribute(false)]    [StringValueAttribute] ref System.String auth);
    /// <summary>
    /// Batch form without an auth argument. Each input lease is returned in either updated or
    /// notUpdated, both of which are filled from the reply.
    /// </summary>
    [FromIdlNameAttribute("UpdateLeasesOnRemote")]
    void UpdateLeasesOnRemote([IdlSequenceAttribute(0)] garvito.ru.InfraServer.LicenseService_package.LeaseInfo[] leases, [IdlSequenceAttribute(0)] out garvito.ru.InfraServer.LicenseService_package.LeaseInfo[] updated, [IdlSequenceAttribute(0)] out garvito.ru.InfraServer.LicenseService_package.LeaseInfo[] notUpdated);
    [FromIdlNameAttribute("Release")]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.LicenseFailed))]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.InvalidArgument))]
    void Release(garvito.ru.InfraServer.LicenseService_package.LeaseInfo lease, [WideCharAttribute(false)]    [StringValueAttribute] ref System.String auth);
    /// <summary>
    /// The string attributes apply to each element of the unbounded sequence, so every id is sent
    /// as a narrow string.
    /// </summary>
    [FromIdlNameAttribute("ReleaseLeases")]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.InvalidArgument))]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.LicenseFailed))]
    void ReleaseLeases([WideCharAttribute(false)]    [StringValueAttribute] [IdlSequenceAttribute(0)] System.String[] leasesIds);
    [FromIdlNameAttribute("GetStatus")]
    garvito.ru.InfraServer.LicenseService_package.LS_Status GetStatus();
    [FromIdlNameAttribute("GetHostInfo")]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.LicenseFailed))]
    garvito.ru.InfraServer.LicenseService_package.HostInfo GetHostInfo();
    [FromIdlNameAttribute("GetClusterInfo")]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.XClusterInconsistent))]
    [return: IdlSequenceAttribute(0)]
    garvito.ru.InfraServer.LicenseService_package.HostInfo[] GetClusterInfo();
    /// <summary>
    /// DistributeArgs travels by value as the IDL type it maps to. Only LicenseFailed is declared
    /// as a user exception.
    /// </summary>
    [FromIdlNameAttribute("DistributeLicenseKey")]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.LicenseFailed))]
    garvito.ru.InfraServer.LicenseService_package.EDT_Retcode DistributeLicenseKey(garvito.ru.InfraServer.LicenseService_package.DistributeArgs args);
    /// <summary>
    /// A byte array with IdlSequence maps to an IDL sequence of octet, so the bytes are copied
    /// unchanged.
    /// </summary>
    [FromIdlNameAttribute("GetKeyBitstream")]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.InvalidArgument))]
    [return: IdlSequenceAttribute(0)]
    System.Byte[] GetKeyBitstream();
    /// <summary>
    /// The key bytes are sent as an octet sequence. No exceptions are declared, so the outcome
    /// comes back only in the returned status value.
    /// </summary>
    [FromIdlNameAttribute("CheckLicenseMatch")]
    garvito.ru.InfraServer.LicenseService_package.LV_ValidationStatus CheckLicenseMatch([IdlSequenceAttribute(0)] System.Byte[] key);
    /// <summary>
    /// Returns an IDL boolean and declares no user exceptions, like the two checks that follow.
    /// </summary>
    [FromIdlNameAttribute("IsSupervisorMode")]
    bool IsSupervisorMode();
    [FromIdlNameAttribute("IsLicenseExpiring")]
    bool IsLicenseExpiring();
    [FromIdlNameAttribute("IsGlobalMode")]
    bool IsGlobalMode();
    [FromIdlNameAttribute("GetValidPeriod")]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.InvalidArgument))]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.LicenseFailed))]
    garvito.ru.InfraServer.LicenseService_package.ValidPeriod GetValidPeriod();
    /// <summary>
    /// Declares the same two user exceptions as GetValidPeriod.
    /// </summary>
    [FromIdlNameAttribute("GetLicenseKeyInfo")]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.InvalidArgument))]
    [ThrowsIdlExceptionAttribute(typeof(garvito.ru.InfraServer.LicenseService_package.LicenseFailed))]
    garvito.ru.InfraServer.LicenseService_package.LicenseKeyInfo GetLicenseKeyInfo();
  }
}
