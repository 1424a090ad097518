/*
 * Declares the IIOP.NET (CORBA) contract for a domain of nodes: one abstract interface whose calls
 * run service operations and transactions, exchange tickets, report host statuses and record node
 * endpoints, plus the IDL enums that several layers share. Attributes on each member fix its
 * marshalling: repository IDs name the IDL types, the string attributes choose a narrow string or
 * a wide wstring, and IdlSequence(0) makes an array an unbounded sequence. Several enums add alias
 * members that reuse existing values, so each layer keeps its own names while the wire value stays
 * the same.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org;
namespace garvito.ru {
namespace InfraServer {
/// <summary>
/// The repository ID, not the C# name, binds this interface to the remote IDL, so it must stay
/// identical on both sides.
/// </summary>
[InterfaceTypeAttribute(IdlTypeInterface.AbstractInterface)]
[RepositoryIDAttribute("IDL:garvito.ru/InfraServer/Domain:1.0")]
public interface Domain : Ch.Elca.Iiop.Idl.IIdlEntity {
	[FromIdlName("BeginTransaction")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Domain_package.Failed ))]
	garvito.ru.InfraServer.Transaction BeginTransaction(
		[StringValueAttribute]
		[WideCharAttribute(false)]
		string serviceName, 
		[StringValueAttribute]
		[WideCharAttribute(false)]
		string operation, 
		int secTimeout);
	/// <summary>
	/// dataIn is marshalled as a CORBA any, so any IDL-mappable value can be passed; the result
	/// comes back only through the out sequence of SHostData.
	/// </summary>
	[FromIdlName("Execute")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Domain_package.Failed ))]
	void Execute(
		[StringValueAttribute]
		[WideCharAttribute(false)]
		string serviceName, 
		[StringValueAttribute]
		[WideCharAttribute(false)]
		string operation, 
		[StringValueAttribute]
		[WideCharAttribute(false)]
		string lockedAt, 
		[ObjectIdlType(IdlTypeObject.Any)]
		object dataIn, 
		[IdlSequence(0)]
		out  garvito.ru.InfraServer.Domain_package.SHostData[] dataOut);
	[FromIdlName("GetName")]
	[return : StringValueAttribute]
	[return : WideCharAttribute(false)]
	string GetName();
	/// <summary>
	/// Friendly names travel as wide strings, unlike GetName and every other name parameter here,
	/// so they can carry non-ASCII text.
	/// </summary>
	[FromIdlName("GetFriendlyName")]
	[return : StringValueAttribute]
	[return : WideCharAttribute(true)]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Domain_package.Failed ))]
	string GetFriendlyName();
	[FromIdlName("SetFriendlyName")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Domain_package.Failed ))]
	void SetFriendlyName(
		[StringValueAttribute]
		[WideCharAttribute(true)]
		string name);
	[FromIdlName("DistributeTickets")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Domain_package.NodeNameIsInvalid ))]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Domain_package.Failed ))]
	void DistributeTickets(
		[IdlSequence(0)]
		Ticket[] newTickets);
	[FromIdlName("EnumerateHostStatuses")]
	[return : IdlSequence(0)]
	HostStatus[] EnumerateHostStatuses(
		bool onlyOwned, 
		bool compact);
	[FromIdlName("GetTickets")]
	[return : IdlSequence(0)]
	Ticket[] GetTickets();
	/// <summary>
	/// The caller sends the tickets it already holds and receives tickets in return, unless the
	/// call raises TicketsOutdated.
	/// </summary>
	[FromIdlName("GetNewTickets")]
	[return : IdlSequence(0)]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Domain_package.TicketsOutdated ))]
	Ticket[] GetNewTickets(
		[IdlSequence(0)]
		Ticket[] clientTickets);
	[FromIdlName("PropagateDomainInfo")]
	void PropagateDomainInfo();
	[FromIdlName("OnNodeActivated")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.Domain_package.UnknownNode ))]
	void OnNodeActivated(
		[StringValueAttribute]
		[WideCharAttribute(false)]
		string node, 
		[StringValueAttribute]
		[WideCharAttribute(false)]
		string endpoints);
	[FromIdlName("OnChanged")]
	void OnChanged(
		[IdlSequence(0)]
		Ticket[] newTickets);
	[FromIdlName("ContainsNode")]
	bool ContainsNode(
		[StringValueAttribute]
		[WideCharAttribute(false)]
		string name);
	[FromIdlName("IsActivated")]
	bool IsActivated();
	[FromIdlName("HintNodeEndpoints")]
	void HintNodeEndpoints(
		[StringValueAttribute]
		[WideCharAttribute(false)]
		string node, 
		[StringValueAttribute]
		[WideCharAttribute(false)]
		string endpoints);
}
[RepositoryIDAttribute("IDL:garvito.ru/InfraServer/EHostState:1.0")]
[System.SerializableAttribute()]
[IdlEnumAttribute()]
public enum EHostState {
	/// <summary>
	/// Values run 0 to 5 in declaration order and the numeric value is what crosses the wire, so
	/// inserting or reordering members changes the meaning of stored and remote values.
	/// </summary>
	HOST_STARTED = 0,
	HOST_STOPPED,
	HOST_CRASHED,
	HOST_ALIEN,
	HOST_FORBIDDEN,
	/// <summary>
	/// Only ShuttingDown aliases this value (5); the console names stop at 4.
	/// </summary>
	HOST_UNKNOWN_STATE,
	// Names the admin client (025) uses for the same values.
	AgentRunning = HOST_STARTED,
	ManualInactive = HOST_STOPPED,
	AgentDeath = HOST_CRASHED,
	NoManvr = HOST_FORBIDDEN,
	ShuttingDown = HOST_UNKNOWN_STATE,
	// Names the business layer (044 Domain) uses: a live host, one the hub sees stopped, one the client
	// lost (the layer's Crashed), one of another domain (stranded), one not admitted yet (add again).
	Live = HOST_STARTED,
	UnreachableFromHub = HOST_STOPPED,
	UnreachableFromClient = HOST_CRASHED,
	Stranded = HOST_ALIEN,
	/// <summary>
	/// Crashed is 4, not 2, so it equals NoManvr and S_STOPPING; ToString on 4 may print any of
	/// those names, and a switch cannot list two aliases of one value as separate cases.
	/// </summary>
	Crashed = HOST_FORBIDDEN,
	// Names the console (033) uses: a stopped host leaves the tree, a critical one shows stopped, a
	// starting or stopping one shows as alien.
	S_STARTED = HOST_STARTED,
	S_STOPPED = HOST_STOPPED,
	S_CRITICAL = HOST_CRASHED,
	S_STARTING = HOST_ALIEN,
	S_STOPPING = HOST_FORBIDDEN,
}
[RepositoryIDAttribute("IDL:garvito.ru/InfraServer/EPartUpdated:1.0")]
[System.SerializableAttribute()]
[IdlEnumAttribute()]
public enum EPartUpdated {
	/// <summary>
	/// Zero marks a config change, one a ticket change.
	/// </summary>
	PART_CONFIG = 0,
	PART_TICKETS,
}
[RepositoryIDAttribute("IDL:garvito.ru/InfraServer/ESystemIntegrityFileError:1.0")]
[System.SerializableAttribute()]
[IdlEnumAttribute()]
public enum ESystemIntegrityFileError {
	SI_FILE_NOT_FOUND = 0,
	SI_FILE_MODIFIED,
}
[RepositoryIDAttribute("IDL:garvito.ru/InfraServer/ESystemIntegrityManifestState:1.0")]
[System.SerializableAttribute()]
[IdlEnumAttribute()]
public enum ESystemIntegrityManifestState {
	SI_MANIFEST_NOT_FOUND = 0,
	SI_MANIFEST_UNSIGNED,
	SI_MANIFEST_SIGNATURE_ERROR,
	SI_MANIFEST_ERROR,
	/// <summary>
	/// SI_MANIFEST_TRUSTED is 4, the only value its alias below accepts as a passed check.
	/// </summary>
	SI_MANIFEST_TRUSTED,
	// The name 044 Root compares the native check's result with.
	SYS_INTEGR_MMST_OK = SI_MANIFEST_TRUSTED,
}
[RepositoryIDAttribute("IDL:garvito.ru/InfraServer/ESystemIntegrityState:1.0")]
[System.SerializableAttribute()]
[IdlEnumAttribute()]
public enum ESystemIntegrityState {
	/// <summary>
	/// Zero is the default for an unset field, so a state never assigned reads as unknown.
	/// </summary>
	SI_UNKNOWN = 0,
	SI_COMPROMISED,
	SI_TRUSTED,
	// The names 044 Root returns for a failed and a passed check.
	SYS_INTEGR_ST_FAILED = SI_COMPROMISED,
	SYS_INTEGR_ST_OK = SI_TRUSTED,
}
[RepositoryIDAttribute("IDL:garvito.ru/InfraServer/ETicketType:1.0")]
[System.SerializableAttribute()]
[IdlEnumAttribute()]
public enum ETicketType {
	E_NONE = 0,
	E_ADDING,
	E_ADDED,
	E_REMOVING,
	E_REMOVED,
	// A ticket that adds a node (044 ETT_Form, 033 RT_ADD) or drops one (ETT_Forget, RT_REMOVE).
	ETT_Form = E_ADDING,
	RT_ADD = E_ADDING,
	ETT_Forget = E_REMOVING,
	RT_REMOVE = E_REMOVING,
}



}
}
