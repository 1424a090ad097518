/*
 * Declares the IIOP.NET mapping of a remote group operation. Callers exchange CORBA any values
 * through Request, stage data with Prepare, and end the operation with Commit, Rollback or
 * Destroy.
 */
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org;
namespace garvito.ru {
namespace InfraServer {
[InterfaceTypeAttribute(IdlTypeInterface.AbstractInterface)]
[RepositoryIDAttribute("IDL:garvito.ru/InfraServer/GroupOperation:1.0")]
public interface GroupOperation : Ch.Elca.Iiop.Idl.IIdlEntity {
	/// <summary>
	/// WideChar false maps this attribute to an IDL narrow string rather than a wstring.
	/// </summary>
	[FromIdlName("Name")]
	[StringValueAttribute]
	[WideCharAttribute(false)]
	string Name {
		[FromIdlName("_get_Name")]
		[return : StringValueAttribute]
		[return : WideCharAttribute(false)]
		get;}
	[FromIdlName("Request")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.GroupOperation_package.Failed ))]
	void Request(
		[ObjectIdlType(IdlTypeObject.Any)]
		object dataIn, 
		[ObjectIdlType(IdlTypeObject.Any)]
		out  object dataOut);
	[FromIdlName("Prepare")]
	[ThrowsIdlException(typeof(garvito.ru.InfraServer.GroupOperation_package.Failed ))]
	void Prepare(
		[ObjectIdlType(IdlTypeObject.Any)]
		object data);
	/// <summary>
	/// Unlike Request and Prepare, Commit, Rollback and Destroy declare no user exception.
	/// </summary>
	[FromIdlName("Commit")]
	void Commit();
	[FromIdlName("Rollback")]
	void Rollback();
	[FromIdlName("Destroy")]
	void Destroy();
}
}
}
