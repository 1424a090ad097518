/*
 * Declares the .NET side of a CORBA contract for a remote configuration service, marshaled with
 * IIOP.NET: plain data structs, user exceptions and remote interfaces. Attributes on structs and
 * exceptions fix the wire order of fields, the width of each string and the shape of each array.
 * Attributes on the interfaces map each method to its IDL operation and list the user exceptions
 * it can raise. ConfigRepository.GetConfig returns a Configuration reference by name, and that
 * object reads and writes documents, meta configuration and offers by revision or tag. GuiManager
 * manages roles and returns a repository for a given role.
 */
using System;
using System.Runtime.Serialization;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;


namespace garvito.ru.InfraServer.StructuredConfig.Limits
{
	/// <summary>
	/// Pairs an offer type with a predicate string. The RepositoryID names the IDL type this struct
	/// maps to and must stay in step with the IDL the peers use.
	/// </summary>
	[Serializable()]
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	[IdlStruct]
	[RepositoryID("IDL:garvito.ru/InfraServer/StructuredConfig/Limits/ServiceOfferSet:1.0")]
	[ExplicitSerializationOrdered]
	public struct ServiceOfferSet : IIdlEntity
	{
		public ServiceOfferSet(System.String offer_type, System.String predicate)
		{
			this.offer_type = offer_type;
			this.predicate = predicate;
		}

		/// <summary>
		/// Order numbers, not declaration order, fix where each field sits in the encoded struct.
		/// Changing a number changes the wire format, but moving a declaration does not.
		/// WideChar(false) sends the value as an IDL string rather than a wstring.
		/// </summary>
		[ExplicitSerializationOrderNr(0)]
		[StringValue]
		[WideChar(false)]
		public System.String offer_type;

		[WideChar(false)]
		[StringValue]
		[ExplicitSerializationOrderNr(1)]
		public System.String predicate;
	}
}
namespace garvito.ru.InfraServer.StructuredConfig
{
	/// <summary>
	/// Describes one configurable property: its name, a TypeCode for its value, the value's limits
	/// as an any, the names of its dependants and categories, and two human-readable texts.
	/// </summary>
	[Serializable()]
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	[IdlStruct]
	[RepositoryID("IDL:garvito.ru/InfraServer/StructuredConfig/PropertyDesc:1.0")]
	[ExplicitSerializationOrdered]
	public struct PropertyDesc : IIdlEntity
	{
		public PropertyDesc(System.String property_name, omg.org.CORBA.TypeCode value_type, System.Object value_limits, System.String[] dependants, System.String[] categories, System.String friendly_name, System.String description)
		{
			this.property_name = property_name;
			this.value_type = value_type;
			this.value_limits = value_limits;
			this.dependants = dependants;
			this.categories = categories;
			this.friendly_name = friendly_name;
			this.description = description;
		}

		[WideChar(false)]
		[ExplicitSerializationOrderNr(0)]
		[StringValue]
		public System.String property_name;

		[ExplicitSerializationOrderNr(1)]
		public omg.org.CORBA.TypeCode value_type;

		/// <summary>
		/// Marshaled as a CORBA any, so any object stored here needs an IDL mapping that IIOP.NET
		/// can derive when it sends the struct.
		/// </summary>
		[ExplicitSerializationOrderNr(2)]
		[ObjectIdlType(IdlTypeObject.Any)]
		public System.Object value_limits;

		/// <summary>
		/// IdlSequence(0L) maps the array to an IDL sequence, and no bound is given.
		/// </summary>
		[WideChar(false)]
		[StringValue]
		[ExplicitSerializationOrderNr(3)]
		[IdlSequence(0L)]
		public System.String[] dependants;

		[WideChar(false)]
		[StringValue]
		[IdlSequence(0L)]
		[ExplicitSerializationOrderNr(4)]
		public System.String[] categories;

		/// <summary>
		/// friendly_name and description are the only wide strings (IDL wstring) in this struct.
		/// The identifiers before them are narrow strings.
		/// </summary>
		[WideChar(true)]
		[StringValue]
		[ExplicitSerializationOrderNr(5)]
		public System.String friendly_name;

		[StringValue]
		[ExplicitSerializationOrderNr(6)]
		[WideChar(true)]
		public System.String description;
	}
}
namespace garvito.ru.InfraServer.StructuredConfig.Configurable_package
{

	/// <summary>
	/// User exception that carries the name of the property it concerns. GetObjectData and the
	/// protected constructor cover .NET serialization, while the order attribute covers IIOP
	/// marshaling.
	/// </summary>
	[Serializable()]
	[ExplicitSerializationOrdered]
	[RepositoryID("IDL:garvito.ru/InfraServer/StructuredConfig/Configurable/XInvalidProperty:1.0")]
	public class XInvalidProperty : AbstractUserException, IIdlEntity
	{
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// The key "PropertyName" must match the key read back in the serialization
			// constructor. Renaming only one side breaks deserialization.
			info.AddValue("PropertyName", this.PropertyName, typeof(System.String));
		}
		protected XInvalidProperty(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			this.PropertyName = (System.String)info.GetValue("PropertyName", typeof(System.String));
		}
		/// <summary>
		/// Leaves PropertyName null, so the field has to be set before the exception is thrown
		/// across the wire.
		/// </summary>
		public XInvalidProperty()
		{
		}
		/// <summary>
		/// The exception's only marshaled member, at order 0, sent as a narrow string.
		/// </summary>
		[ExplicitSerializationOrderNr(0)]
		[StringValue]
		[WideChar(false)]
		public System.String PropertyName;
	}
}
namespace garvito.ru.InfraServer.StructuredConfig.Configurable_package
{

	/// <summary>
	/// User exception with no data members. Its serialization overrides only pass through to the
	/// base class.
	/// </summary>
	[Serializable()]
	[ExplicitSerializationOrdered]
	[RepositoryID("IDL:garvito.ru/InfraServer/StructuredConfig/Configurable/XInvalidConfiguration:1.0")]
	public class XInvalidConfiguration : AbstractUserException, IIdlEntity
	{
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}
		protected XInvalidConfiguration(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		public XInvalidConfiguration()
		{
		}
	}
}
namespace garvito.ru.InfraServer
{

	/// <summary>
	/// Remote interface that names configurations with arrays of CosNaming name components. It
	/// creates, fetches, removes and lists them.
	/// </summary>
	[InterfaceType(IdlTypeInterface.ConcreteInterface)]
	[RepositoryID("IDL:garvito.ru/InfraServer/ConfigRepository:1.0")]
	public interface ConfigRepository : IIdlEntity
	{
		/// <summary>
		/// FromIdlName ties the method to its IDL operation name. Each ThrowsIdlException names a
		/// user exception that the call can raise and that IIOP.NET must recognize in a reply.
		/// </summary>
		[FromIdlName("GetConfig")]
		[ThrowsIdlException(typeof(garvito.ru.InfraServer.InvalidName))]
		Configuration GetConfig([IdlSequence(0L)] omg.org.CosNaming.NameComponent[] theName);

		/// <summary>
		/// Creates a configuration from four parts supplied together: name, main document, meta
		/// configuration and offer list. It can fail with InvalidName or Failure.
		/// </summary>
		[ThrowsIdlException(typeof(garvito.ru.InfraServer.InvalidName))]
		[ThrowsIdlException(typeof(Failure))]
		[FromIdlName("CreateConfig")]
		void CreateConfig([IdlSequence(0L)] omg.org.CosNaming.NameComponent[] theConfigName, garvito.ru.InfraServer._New.SMainConfig theConfigDocument, MetaConfig theMetaConfig, [IdlSequence(0L)] OfferInfo[] theOfferConfig);

		[FromIdlName("RemoveConfig")]
		[ThrowsIdlException(typeof(garvito.ru.InfraServer.InvalidName))]
		void RemoveConfig([IdlSequence(0L)] omg.org.CosNaming.NameComponent[] theName);

		/// <summary>
		/// Each inner array is one compound name. The two IdlSequence attributes, numbered 0 and 1,
		/// map the outer and inner levels of the jagged array to nested IDL sequences.
		/// </summary>
		[FromIdlName("GetConfigNames")]
		[return: IdlSequence(0L)]
		[return: IdlSequence(1L)]
		omg.org.CosNaming.NameComponent[][] GetConfigNames();

		/// <summary>
		/// Same result shape as GetConfigNames, filtered by a host name. It also declares
		/// InvalidHost and Failure.
		/// </summary>
		[ThrowsIdlException(typeof(Failure))]
		[FromIdlName("GetConfigNamesForHost")]
		[ThrowsIdlException(typeof(InvalidHost))]
		[return: IdlSequence(0L)]
		[return: IdlSequence(1L)]
		omg.org.CosNaming.NameComponent[][] GetConfigNamesForHost([WideChar(false)][StringValue] System.String sRemoteHostName);

		/// <summary>
		/// Takes and returns narrow strings and declares no user exceptions.
		/// </summary>
		[FromIdlName("SuggestObjectId")]
		[return: StringValue]
		[return: WideChar(false)]
		System.String SuggestObjectId([StringValue][WideChar(false)] System.String objectType);

		[FromIdlName("GetGlobalName")]
		[return: WideChar(false)]
		[return: StringValue]
		System.String GetGlobalName([WideChar(false)][StringValue] System.String serviceType, [StringValue][WideChar(false)] System.String objectId);
	}
}
namespace garvito.ru.InfraServer
{

	/// <summary>
	/// Remote interface for one configuration with revision history. Reads come in three forms
	/// (current, by revision, by tag), and writes go through PutConfigDocument.
	/// </summary>
	[InterfaceType(IdlTypeInterface.ConcreteInterface)]
	[RepositoryID("IDL:garvito.ru/InfraServer/Configuration:1.0")]
	public interface Configuration : IIdlEntity
	{
		/// <summary>
		/// The count argument caps how many records come back. EnumerateTags takes a similar cap.
		/// </summary>
		[FromIdlName("EnumerateRevisions")]
		[return: IdlSequence(0L)]
		[ThrowsIdlException(typeof(Failure))]
		RevisionInfo[] EnumerateRevisions(System.Int32 nMaxRevisions);

		[FromIdlName("EnumerateTags")]
		[return: IdlSequence(0L)]
		[ThrowsIdlException(typeof(Failure))]
		TagInfo[] EnumerateTags(System.Int32 nMaxRecords);

		/// <summary>
		/// Both results are IDL out parameters, so the document and the revision it belongs to
		/// arrive together from one call.
		/// </summary>
		[FromIdlName("GetConfigDocument")]
		[ThrowsIdlException(typeof(Failure))]
		void GetConfigDocument(out garvito.ru.InfraServer._New.SMainConfig theConfigDocument, out RevisionInfo theRevisionInfo);

		[ThrowsIdlException(typeof(Failure))]
		[ThrowsIdlException(typeof(InvalidRevisionInfo))]
		[FromIdlName("GetConfigDocumentByRevision")]
		void GetConfigDocumentByRevision(RevisionInfo theRevisionInfo, out garvito.ru.InfraServer._New.SMainConfig theConfigDocument);

		[FromIdlName("GetConfigDocumentByTag")]
		[ThrowsIdlException(typeof(InvalidRevisionInfo))]
		[ThrowsIdlException(typeof(Failure))]
		void GetConfigDocumentByTag([StringValue][WideChar(false)] System.String sTag, out garvito.ru.InfraServer._New.SMainConfig theConfigDocument, out RevisionInfo theRevisionInfo);
		/// <summary>
		/// Returns the meta configuration and reports its revision through the out parameter.
		/// </summary>
		[FromIdlName("GetMetaConfig")]
		[ThrowsIdlException(typeof(Failure))]
		MetaConfig GetMetaConfig(out RevisionInfo theRevisionInfo);


		[ThrowsIdlException(typeof(Failure))]
		[FromIdlName("GetMetaConfigByRevision")]
		[ThrowsIdlException(typeof(InvalidRevisionInfo))]
		MetaConfig GetMetaConfigByRevision(RevisionInfo theRevisionInfo);

		[FromIdlName("GetMetaConfigByTag")]
		[ThrowsIdlException(typeof(Failure))]
		[ThrowsIdlException(typeof(InvalidRevisionInfo))]
		MetaConfig GetMetaConfigByTag([StringValue][WideChar(false)] System.String sTag, out RevisionInfo theRevisionInfo);


		/// <summary>
		/// The revision is passed with ref, which maps to IDL inout: a RevisionInfo goes in with
		/// the call and one comes back. RevisionExpiredUpdateNeeded is declared for no other
		/// operation in this interface.
		/// </summary>
		[ThrowsIdlException(typeof(Failure))]
		[ThrowsIdlException(typeof(garvito.ru.InfraServer.Configuration_package.RevisionExpiredUpdateNeeded))]
		[FromIdlName("PutConfigDocument")]
		void PutConfigDocument(garvito.ru.InfraServer._New.SMainConfig theConfigDocument, MetaConfig theMetaConfig, [IdlSequence(0L)] OfferInfo[] theOfferConfig, ref RevisionInfo theRevisionInfo);
		/// <summary>
		/// TagRevision labels a given revision and can raise InvalidRevisionInfo. TagCurrent takes
		/// only the tag name and declares Failure alone.
		/// </summary>
		[FromIdlName("TagRevision")]
		[ThrowsIdlException(typeof(InvalidRevisionInfo))]
		[ThrowsIdlException(typeof(Failure))]
		void TagRevision([StringValue][WideChar(false)] System.String sTagName, RevisionInfo theRevisionInfo);
		[ThrowsIdlException(typeof(Failure))]
		[FromIdlName("TagCurrent")]
		void TagCurrent([StringValue][WideChar(false)] System.String sTagName);
	}
}
namespace garvito.ru.InfraServer.Configuration_package
{

	/// <summary>
	/// User exception with no data members. The only operation that declares it is
	/// PutConfigDocument.
	/// </summary>
	[Serializable()]
	[RepositoryID("IDL:garvito.ru/InfraServer/Configuration/RevisionExpiredUpdateNeeded:1.0")]
	[ExplicitSerializationOrdered]
	public class RevisionExpiredUpdateNeeded : AbstractUserException, IIdlEntity
	{
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}
		protected RevisionExpiredUpdateNeeded(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		public RevisionExpiredUpdateNeeded()
		{
		}
	}
}
namespace garvito.ru.InfraServer
{

	/// <summary>
	/// Extends DictionaryBase, so a Dictionary reference also offers GetPackages and
	/// GetHumanReadableName.
	/// </summary>
	[InterfaceType(IdlTypeInterface.ConcreteInterface)]
	[RepositoryID("IDL:garvito.ru/InfraServer/Dictionary:1.0")]
	public interface Dictionary : DictionaryBase, IIdlEntity
	{
		[FromIdlName("GetInfraPackage")]
		[ThrowsIdlException(typeof(InvalidLangID))]
		garvito.ru.InfraServer.DictionaryBase_package.PackageInfo GetInfraPackage([WideChar(false)][StringValue] System.String sLangId);

		[FromIdlName("GetPackagesForHost")]
		[ThrowsIdlException(typeof(InvalidLangID))]
		[ThrowsIdlException(typeof(InvalidHost))]
		[return: IdlSequence(0L)]
		garvito.ru.InfraServer.DictionaryBase_package.PackageInfo[] GetPackagesForHost([StringValue][WideChar(false)] System.String sRemoteHostName, [StringValue][WideChar(false)] System.String sLangId);

		/// <summary>
		/// Looks up activation data by a local compound name. It can raise InvalidInfo from
		/// Dictionary_package or InvalidName.
		/// </summary>
		[FromIdlName("GetActivationInfo")]
		[ThrowsIdlException(typeof(garvito.ru.InfraServer.Dictionary_package.InvalidInfo))]
		[ThrowsIdlException(typeof(garvito.ru.InfraServer.InvalidName))]
		garvito.ru.InfraServer.DictionaryBase_package.ActivationInfo GetActivationInfo([IdlSequence(0L)] omg.org.CosNaming.NameComponent[] theLocalName);

		/// <summary>
		/// Declares no user exceptions and takes no arguments.
		/// </summary>
		[FromIdlName("DescribeOfferTypes")]
		[return: IdlSequence(0L)]
		garvito.ru.InfraServer.Dictionary_package.STradingTypeInfo[] DescribeOfferTypes();
	}
}
namespace garvito.ru.InfraServer
{

	[InterfaceType(IdlTypeInterface.ConcreteInterface)]
	[RepositoryID("IDL:garvito.ru/InfraServer/DictionaryBase:1.0")]
	public interface DictionaryBase : IIdlEntity
	{
		[FromIdlName("GetPackages")]
		[ThrowsIdlException(typeof(InvalidLangID))]
		[return: IdlSequence(0L)]
		garvito.ru.InfraServer.DictionaryBase_package.PackageInfo[] GetPackages([StringValue][WideChar(false)] System.String sLangId);
		/// <summary>
		/// Narrow strings go in and a wide string (IDL wstring) comes back. It can raise
		/// InvalidLangID, InvalidObjectID or InvalidName.
		/// </summary>
		[FromIdlName("GetHumanReadableName")]
		[ThrowsIdlException(typeof(InvalidLangID))]
		[ThrowsIdlException(typeof(garvito.ru.InfraServer.InvalidObjectID))]
		[ThrowsIdlException(typeof(garvito.ru.InfraServer.InvalidName))]
		[return: WideChar(true)]
		[return: StringValue]
		System.String GetHumanReadableName([StringValue][WideChar(false)] System.String serviceName, [StringValue][WideChar(false)] System.String sLangId);
	}
}
namespace garvito.ru.InfraServer.GuiManager_package
{

	/// <summary>
	/// User exception with no data members, declared by GuiManager's role operations.
	/// </summary>
	[Serializable()]
	[RepositoryID("IDL:garvito.ru/InfraServer/GuiManager/InvalidRoleName:1.0")]
	[ExplicitSerializationOrdered]
	public class InvalidRoleName : AbstractUserException, IIdlEntity
	{
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}
		protected InvalidRoleName(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		public InvalidRoleName()
		{
		}
	}
}
namespace garvito.ru.InfraServer
{

	/// <summary>
	/// Remote interface for roles. GetConfigRepository returns the ConfigRepository from the _New
	/// namespace, not the ConfigRepository interface declared above.
	/// </summary>
	[RepositoryID("IDL:garvito.ru/InfraServer/GuiManager:1.0")]
	[InterfaceType(IdlTypeInterface.ConcreteInterface)]
	public interface GuiManager : IIdlEntity
	{
		[FromIdlName("CreateRole")]
		[ThrowsIdlException(typeof(garvito.ru.InfraServer.GuiManager_package.InvalidRoleName))]
		[ThrowsIdlException(typeof(Failure))]
		void CreateRole([StringValue][WideChar(false)] System.String name);

		[FromIdlName("DeleteRole")]
		[ThrowsIdlException(typeof(garvito.ru.InfraServer.GuiManager_package.InvalidRoleName))]
		[ThrowsIdlException(typeof(Failure))]
		void DeleteRole([StringValue][WideChar(false)] System.String name);

		/// <summary>
		/// Returns the role names as an unbounded sequence of narrow strings, with no declared
		/// exceptions.
		/// </summary>
		[FromIdlName("EnumerateRoles")]
		[return: WideChar(false)]
		[return: StringValue]
		[return: IdlSequence(0L)]
		System.String[] EnumerateRoles();

		/// <summary>
		/// Both arguments, roleName and fake, are marshaled. InvalidRoleName is the only declared
		/// user exception.
		/// </summary>
		[ThrowsIdlException(typeof(garvito.ru.InfraServer.GuiManager_package.InvalidRoleName))]
		[FromIdlName("GetConfigRepository")]
		garvito.ru.InfraServer._New.ConfigRepository GetConfigRepository([StringValue][WideChar(false)] System.String roleName, System.Int32 fake);
	}
}
namespace garvito.ru.InfraServer.StructuredConfig
{

	/// <summary>
	/// Remote interface for an object that accepts property updates in CosTrading form.
	/// </summary>
	[InterfaceType(IdlTypeInterface.ConcreteInterface)]
	[RepositoryID("IDL:garvito.ru/InfraServer/StructuredConfig/Configurable:1.0")]
	public interface Configurable : IIdlEntity
	{
		/// <summary>
		/// Sends a sequence of CosTrading properties together with the isMeta flag. The call
		/// returns nothing and declares no user exceptions.
		/// </summary>
		[FromIdlName("ApplyProperties")]
		void ApplyProperties([IdlSequence(0L)] omg.org.CosTrading._Property[] props, System.Boolean isMeta);
	}
}
