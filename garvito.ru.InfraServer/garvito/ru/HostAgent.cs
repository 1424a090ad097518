/*
 * Declares IIOP.NET mappings of several remote CORBA contracts, each bound to its repository ID.
 * HostAgent and SharedDatabaseManager both extend Participant, so either can hand out a named
 * GroupOperation through GetOperation. HostAgent reports a node's names, platform, status, time
 * zone and transport addresses, and returns Domain references. SharedDatabaseManager moves data as
 * BlobIterator streams and hands out the global managers. Transaction exposes Request, Prepare,
 * Commit and Rollback, and its InvalidPhase exception lets an implementation reject calls made out
 * of turn.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org;
namespace garvito.ru {
namespace InfraServer {
[InterfaceTypeAttribute(IdlTypeInterface.AbstractInterface)]
[RepositoryIDAttribute("IDL:garvito.ru/InfraServer/HostAgent:1.0")]
public interface HostAgent : Ch.Elca.Iiop.Idl.IIdlEntity, garvito.ru.InfraServer.Participant {
	[FromIdlName("NodeName")]
	[StringValueAttribute]
	[WideCharAttribute(false)]
	string NodeName {
		[FromIdlName("_get_NodeName")]
		[return : StringValueAttribute]
		[return : WideCharAttribute(false)]
		get;}
	[FromIdlName("HostName")]
	[StringValueAttribute]
	[WideCharAttribute(false)]
	string HostName {
		[FromIdlName("_get_HostName")]
		[return : StringValueAttribute]
		[return : WideCharAttribute(false)]
		get;}
	[FromIdlName("GetDomain")]
	garvito.ru.InfraServer.Domain GetDomain();
	/// <summary>
	/// Takes a new domain name as a narrow string and returns a Domain reference; unlike
	/// GetTransportInfo, it declares no user exception.
	/// </summary>
	[FromIdlName("Proclaim")]
	Domain Proclaim(
		[StringValueAttribute]
		[WideCharAttribute(false)]
		string newDomainName);
	[FromIdlName("GetPlatformInfo")]
	PlatformInfo GetPlatformInfo();
	[FromIdlName("GetPlatformStat")]
	PlatformStat GetPlatformStat();
	[FromIdlName("GetTraderLookup")]
	omg.org.CosTrading.Lookup GetTraderLookup();
	[FromIdlName("Ping")]
	void Ping(
		[StringValueAttribute]
		[WideCharAttribute(false)]
		string uniqueClientSession);
	[FromIdlName("IsActive")]
	bool IsActive(
		[StringValueAttribute]
		[WideCharAttribute(false)]
		string sRemoteHostName);
	/// <summary>
	/// A read-only attribute mapped from IDL _get_TimeZone. It is a single int with no time
	/// argument, while GetTimeZoneOffset takes the unix time it is asked about.
	/// </summary>
	[FromIdlName("TimeZone")]
	int TimeZone {
		[FromIdlName("_get_TimeZone")]
		get;}
	/// <summary>
	/// Returns three values through out parameters in one round trip: the server and client
	/// addresses as narrow strings, and an int port base. It declares HostAgent_package.Failed.
	/// </summary>
	[FromIdlName("GetTransportInfo")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.HostAgent_package.Failed ))]
	void GetTransportInfo(
		[StringValueAttribute]
		[WideCharAttribute(false)]
		out  string serverAddr, 
		[StringValueAttribute]
		[WideCharAttribute(false)]
		out  string clientAddr, 
		out int serverPortBase);
	/// <summary>
	/// WideChar is true here, unlike the other strings, so the friendly name travels as an IDL
	/// wstring and may hold characters outside the narrow set.
	/// </summary>
	[FromIdlName("GetFriendlyName")]
	[return : StringValueAttribute]
	[return : WideCharAttribute(true)]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.HostAgent_package.Failed ))]
	string GetFriendlyName();
	[FromIdlName("SetFriendlyName")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.HostAgent_package.Failed ))]
	void SetFriendlyName(
		[StringValueAttribute]
		[WideCharAttribute(true)]
		string friendlyName);
	/// <summary>
	/// GetSelfState and GetSelfInfo both return HostStatus, and nothing in the contract tells the
	/// two apart.
	/// </summary>
	[FromIdlName("GetSelfState")]
	HostStatus GetSelfState();
	/// <summary>
	/// The package comes back as a BlobIterator rather than a single value, the same stream type
	/// that SharedDatabaseManager uses for Backup and Restore.
	/// </summary>
	[FromIdlName("GetInstallPackage")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.HostAgent_package.Failed ))]
	BlobIterator GetInstallPackage(InstallPackageInfo req);
	[FromIdlName("GetSelfInfo")]
	HostStatus GetSelfInfo();
	[FromIdlName("GetSystemIntegrityStatus")]
	SystemIntegrityStatus GetSystemIntegrityStatus();
	// 044 Host: the host's offset from UTC, in minutes, at the given unix time (seconds).
	[FromIdlName("GetTimeZoneOffset")]
	int GetTimeZoneOffset(long unixTime);
}
[InterfaceTypeAttribute(IdlTypeInterface.AbstractInterface)]
[RepositoryIDAttribute("IDL:garvito.ru/InfraServer/Participant:1.0")]
public interface Participant : Ch.Elca.Iiop.Idl.IIdlEntity {
	/// <summary>
	/// Looks up a GroupOperation by a narrow-string name; no exception is declared for an unknown
	/// name.
	/// </summary>
	[FromIdlName("GetOperation")]
	garvito.ru.InfraServer.GroupOperation GetOperation(
		[StringValueAttribute]
		[WideCharAttribute(false)]
		string name);
}





[InterfaceTypeAttribute(IdlTypeInterface.AbstractInterface)]
[RepositoryIDAttribute("IDL:garvito.ru/InfraServer/SharedDatabaseManager:1.0")]
public interface SharedDatabaseManager : Ch.Elca.Iiop.Idl.IIdlEntity, garvito.ru.InfraServer.Participant {
	[FromIdlName("Replicate")]
	void Replicate();
	[FromIdlName("Archive")]
	void Archive(
		[StringValueAttribute]
		[WideCharAttribute(false)]
		string newDomainName);
	/// <summary>
	/// Backup returns a BlobIterator and Restore takes one, so a stream from Backup can be passed
	/// to Restore. Both declare XFailed.
	/// </summary>
	[FromIdlName("Backup")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.SharedDatabaseManager_package.XFailed ))]
	BlobIterator Backup();
	[FromIdlName("Restore")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.SharedDatabaseManager_package.XFailed ))]
	void Restore(
		BlobIterator it);
	/// <summary>
	/// Each manager getter declares XInconsistent and XDomainUninitialized, so callers must handle
	/// both.
	/// </summary>
	[FromIdlName("GetGuiManager")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.SharedDatabaseManager_package.XInconsistent ))]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.SharedDatabaseManager_package.XDomainUninitialized ))]
	GuiManager GetGuiManager();
	[FromIdlName("GetGroupsManager")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.SharedDatabaseManager_package.XInconsistent ))]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.SharedDatabaseManager_package.XDomainUninitialized ))]
	garvito.ru.InfraServer.Global.GroupsManager GetGroupsManager();
	[FromIdlName("GetTimezonesManager")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.SharedDatabaseManager_package.XInconsistent ))]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.SharedDatabaseManager_package.XDomainUninitialized ))]
	garvito.ru.InfraServer.Global.TimezonesManager GetTimezonesManager();
	[FromIdlName("GetSharedRepository")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.SharedDatabaseManager_package.XInconsistent ))]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.SharedDatabaseManager_package.XDomainUninitialized ))]
	garvito.ru.InfraServer._New.ConfigRepository GetSharedRepository();
}
[InterfaceTypeAttribute(IdlTypeInterface.AbstractInterface)]
[RepositoryIDAttribute("IDL:garvito.ru/InfraServer/Transaction:1.0")]
public interface Transaction : Ch.Elca.Iiop.Idl.IIdlEntity {
	[FromIdlName("Destroy")]
	void Destroy();
	/// <summary>
	/// Returns a string alongside the any in dataOut. It declares InvalidPhase, so an
	/// implementation may refuse the call depending on where the transaction stands.
	/// </summary>
	[FromIdlName("Request")]
	[return : StringValueAttribute]
	[return : WideCharAttribute(false)]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Transaction_package.Failed ))]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Transaction_package.InvalidPhase ))]
	string Request(
		[ObjectIdlType(IdlTypeObject.Any)]
		object dataIn, 
		[ObjectIdlType(IdlTypeObject.Any)]
		out  object dataOut);
	/// <summary>
	/// Prepare and Commit take no arguments, return a narrow string, and add Timeout to Failed and
	/// InvalidPhase.
	/// </summary>
	[FromIdlName("Prepare")]
	[return : StringValueAttribute]
	[return : WideCharAttribute(false)]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Transaction_package.Timeout ))]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Transaction_package.Failed ))]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Transaction_package.InvalidPhase ))]
	string Prepare();
	[FromIdlName("Commit")]
	[return : StringValueAttribute]
	[return : WideCharAttribute(false)]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Transaction_package.Timeout ))]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Transaction_package.Failed ))]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Transaction_package.InvalidPhase ))]
	string Commit();
	/// <summary>
	/// Rollback returns nothing and declares no Timeout; Destroy and Ping declare no exceptions at
	/// all.
	/// </summary>
	[FromIdlName("Rollback")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Transaction_package.Failed ))]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Transaction_package.InvalidPhase ))]
	void Rollback();
	[FromIdlName("Ping")]
	void Ping();
}
}
}
