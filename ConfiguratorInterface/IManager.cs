/*
 * Main interface configurators and user objects use to reach the administered system. It offers
 * trading access for finding offers, and reading, setting and removing tags (typed service offers)
 * per uid. It also finds objects by type and condition or by role, exposes the host agent, and
 * creates user objects. SerialPortConfigurator lists ports through FindOffers and reaches the
 * discovery service through ResolveObject, which comes from the base interface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using omg.org.CosTrading;
using garvito.ngp.Component;
using garvito.ru.HostAgentComponent;
using garvito.ru.InfraServer;

namespace ConfiguratorInterface
{
    /// <summary>
    /// Main interface to Administrator GUI for interacting with InfraServer and it's components
    /// </summary>
    public interface IManager : IAdminClientHelper
    {
        /// <summary>
        /// Current administrator language
        /// </summary>
        string LocalLanguage { get; }

        /// <summary>
        /// Gets friendly name of the system object identified with UID
        /// </summary>
        /// <param name="uid">UID of the system object</param>
        /// <param name="includeOwner">Whether to include owner name of the object</param>
        /// <returns>Formated friendly name of the object. For example "DataService.0(Admin@TEST)"</returns>
        string GetFriendlyName(string uid, bool includeOwner);

        string SponsorEndpoints { get; }

        /// <summary>
        /// The control passes an offer type and a condition string, "SerialPort" and "TRUE".
        /// </summary>
        [Obsolete( "FindOffers is deprecated, please use Host.TradingHelper instead." )]
        omg.org.CosTrading.Offer[] FindOffers( String type, string condition );

        /// <summary>
        /// Access to the Trading service to work with services offers
        /// </summary>
        Trading Trading { get; }

        /// <summary>
        /// The new() constraint on these generic methods lets an implementation create a T of the
        /// requested ServiceOffer type to return or match.
        /// </summary>
        [Obsolete( "GetOffer is deprecated, please use Host.TradingHelper instead." )]
        T GetOffer<T>( string uid ) where T : ServiceOffer, new();
        [Obsolete( "GetOffer is deprecated, please use Host.TradingHelper instead." )]
        T GetTag<T>( string uid ) where T : ServiceOffer, new();
        /// <summary>
        /// Returns every tag of type T for the uid, where GetTag returns a single one.
        /// </summary>
        IEnumerable<T> GetTags<T>( string uid ) where T : ServiceOffer, new();

        void SetOrReplaceTag( string uid, ServiceOffer tag );
        void SetTag( string uid, ServiceOffer tag );

        void RemoveTag<T>( string uid ) where T : ServiceOffer, new();

        /// <summary>
        /// Removes tags of type T for the uid, limited by the given property conditions.
        /// </summary>
        void RemoveTag<T>(string uid, Dictionary<string, object> conditions) where T : ServiceOffer, new();

        HostAgent HostAgent { get; }

        /// <summary>
        /// Results are IObjectInfo entries whose status can be read and updated.
        /// </summary>
        IObjectInfo[] FindObjects(string type, string condition);

        IObjectInfo[] FindObjectsForRole(string roleName);
        
        #region IUserObject

		/// <summary>
		/// Создает зону видимости для объекта определенного uid
		/// </summary>
        /// <param name="uid"></param>
        /// <param name="stream"></param>
		/// <returns></returns>
		IUserObject CreateUserObject( string uid, Stream stream );

        /// <summary>
        /// Создает зону видимости для объекта определенного uid
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        IUserObject CreateUserObject( string uid );
		
		#endregion
    }
}
