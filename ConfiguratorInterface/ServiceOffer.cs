/*
 * Adds the identification properties id, friendly_name and friendly_id to named offers, and builds
 * an access point from an object name, the offer class's OfferAttribute.InterfaceName and the id.
 * ConvertToOffer calls ConstructAccessPoint and stores the result in access_point before
 * properties are read. friendly_id is marked non-mandatory, so when left null it is left out of
 * the exported properties, while id and friendly_name are always exported.
 */
using System;
using NGP.Components.ExecutionManager;

namespace ConfiguratorInterface
{
	/// <summary>
	/// <code>ServiceOffer</code> object class -- a base class for all the service offer classes. Manages identification properties <c>id</c>, 
	/// <c>friendly_id</c> and <c>friendly_name</c>
	/// </summary>
	public abstract class ServiceOffer : NamedOffer
	{
        /// <summary>
        /// Unique object id.
        /// </summary>
		[Property]
		public string id = string.Empty;
		
		/// <summary>
		/// Object name to be shown in user interface.
		/// </summary>
        [Property(IsWideString=true)]
		public string friendly_name = string.Empty;

		/// <summary>
		/// Constructs a service offer with the given id and friendly name.
		/// </summary>
		/// <param name="id">A value for id attribute.</param>
        /// <param name="friendlyName">A value for the <c>friendly_name</c> attribute.</param>
		public ServiceOffer(string id, string friendlyName)
		{
			this.id = id;
			// A null friendly name is stored as an empty string, so the mandatory property always
			// has a value to export.
			this.friendly_name = friendlyName != null ? friendlyName : string.Empty;
		}

        /// <summary>
        /// Object name to be shown in user interface.
        /// </summary>
        [Property(Name = "friendly_id", Mandatory = false, IsWideString = true)]
        public string friendly_id;

        /// <summary>
		/// Constructs a service offer with the given id.
		/// </summary>
		/// <param name="id">A value for id attribute.</param>
        public ServiceOffer(string id)
		{
			// friendly_name keeps its empty default and friendly_id stays null.
			this.id = id;
		}

		/// <summary>
		/// Constructs a service offer.
		/// </summary>
		public ServiceOffer()
		{
		}


		/// <summary>
		/// Construct an access point with the given manager name
		/// </summary>
		/// <param name="offer"></param>
		/// <param name="objectName">Object name</param>
		/// <returns></returns>
		public static string ConstructAccessPoint(ServiceOffer offer, string objectName)
		{
			// Examples with objectName "host/mgr": no interface name and id "db1" gives
			// "host/mgr/db1"; InterfaceName "Archive" and id "db1" gives "host/mgr/Archive.db1";
			// InterfaceName "Archive" and an empty id gives "host/mgr/Archive".
			string AccessPoint = objectName + "/";
			OfferAttribute attr = OfferBase.GetOfferAttribute(offer.GetType());
			if( attr == null ||
				String.Empty == attr.InterfaceName )
			{ 
				AccessPoint += offer.id;
			}
			else
			{
				AccessPoint += attr.InterfaceName;
				// The separating dot is added only when there is an id, so no trailing dot
				// appears.
				if( String.Empty != offer.id )
					AccessPoint += "." + offer.id;
			}
			return AccessPoint;
		}

		/// <summary>
		/// Control to be shown in Explorer info panel: default(uri):FriendlyName of service objects
		/// </summary>
		public const string EXTENDED_FRIENDLY_NAME = "$access_point %id";
	}
}
