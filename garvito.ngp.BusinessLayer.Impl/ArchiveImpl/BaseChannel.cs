/*
 * Holds the state that every archive channel shares: the archive names, the current storage source
 * offer and a state provider watching that offer's access point. Update asks the subclass's
 * GetOffers, keeps the first offer and rebuilds the provider only when the access point changes.
 * StorageAccessPoint and MimeType call Update when no offer is held. SaveChannel combines GetId
 * with the subclass's CreateConfigOffer and then merges a SourceSettings entry into the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConfiguratorInterface;
using garvito.ngp.BusinessLayer.Impl.StateProviders;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using MMSBC = MMSTORAGE_CONFIGURATOR;
using omg.org.CosTrading;
using omg.org.CosNaming;
using BindingProperty = omg.org.CORBA.Any;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    internal abstract class BaseChannel : IArchiveBindingChannel
    {
        #region Privates

        protected Host Host { get; private set; }
        private StateProvider _stateProvider;
        protected string BindingName { get; private set; }

        protected string ArchiveServiceName { get; private set; }
        protected RelativeNamesConverter ArchiveNamesConverter { get; private set; }
        #endregion

        #region IArchiveBindingChannel

        /// <summary>
        /// Subscribers stay attached when the provider is rebuilt, because only the provider's own
        /// subscription is swapped.
        /// </summary>
        public event EventHandler<StateChangeEventArgs>
            StateChanged;

        public string ArchiveName { get; private set; }
        public string OriginAccessPoint { get; protected set; }
        public string ChannelAccessPoint { get; protected set; }

        public string StorageAccessPoint
        {
            get
            {
                // Reading this property can run Update, which queries trading and may create a
                // state provider; it returns an empty string while there is still no offer.
                if( !StorageSourceOffer.HasValue )
                {
                    Update();
                }
                return StorageSourceOffer.HasValue
                           ? StorageSourceOffer.Value.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.ACCESS_POINT)
                           : string.Empty;
            }
        }

        public string MimeType
        {
            get
            {
                if( !StorageSourceOffer.HasValue )
                {
                    Update();
                }
                return StorageSourceOffer.HasValue
                           ? StorageSourceOffer.Value.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.MIME_TYPE)
                           : string.Empty;
            }
        }

        public IState StateProvider
        {
            get { return _stateProvider; }
        }

        /// <summary>
        /// Null while no matching offer is known; Update sets it to the first offer that GetOffers
        /// returned.
        /// </summary>
        protected Nullable<Offer> StorageSourceOffer { get; set; }

        #endregion

        protected BaseChannel(string bindingName,
			                  string channelAccessPoint,
			                  string originAccessPoint,
			                  string archiveName,
			                  Host host)
        {
            BindingName = bindingName;
            Host = host;
            OriginAccessPoint = originAccessPoint;
            ChannelAccessPoint = channelAccessPoint;
            ArchiveName = archiveName; 
            // Turns the archive name into a naming path, reduces it to the owning service with
            // GetServiceName and stores that as text; the service names and offer conversion build
            // on it.
            ArchiveServiceName = ObjectName.Parse(CorbaHelpers.GetServiceName(ObjectName.Parse(ArchiveName).ToCosName())).ToString();
            ArchiveNamesConverter = new RelativeNamesConverter(ArchiveName);

        }

        public virtual void Update()
        {
            Offer[] offers = GetOffers(Host);
            // With no offers, the provider is unsubscribed before disposal so its later events no
            // longer reach this channel. The offer is cleared so the properties above try again.
            if( !offers.Any() )
            {
                if( _stateProvider != null )
                {
                    _stateProvider.StateChanged -= stateProvider_StateChanged;
                    _stateProvider.Dispose();
                    _stateProvider = null;
                }
                StorageSourceOffer = null;
                return;
            }

            var curAccessPoint = offers.First().GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.ACCESS_POINT);
            string prevAccessPoint = StorageSourceOffer.HasValue
                                         ? StorageSourceOffer.Value.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.ACCESS_POINT)
                                         : string.Empty;

            // Rebuilds the provider when the access point moved or none exists. Example: previous
            // 'X' and current 'Y' rebuilds; 'Y' and 'Y' with a provider keeps it and only
            // refreshes the offer.
            if( prevAccessPoint != curAccessPoint || _stateProvider == null )
            {
                if( _stateProvider != null )
                {
                    _stateProvider.StateChanged -= stateProvider_StateChanged;
                    _stateProvider.Dispose();
                    _stateProvider = null;
                }

                // A failure to create the provider is caught, so the offer below is still
                // recorded.
                try
                {
                    _stateProvider = new StateProvider(Host.AdminHelper.RootContainer, curAccessPoint,
                                                          Host.MultiplexerEvents);
                    _stateProvider.StateChanged += stateProvider_StateChanged;
                }
                catch( Exception ex )
                {
                    Log.Warn("Can't create state provider for <{0}>: {1}", curAccessPoint, ex);
                }
            }

            StorageSourceOffer = offers.First();
        }

		public virtual IEnumerable<SOffer> SaveChannel(MMSBC.ContextSettings context, bool isAutoConnect, float maxFramerate,
        bool useKeyFramesOnly, uint bufferingTime, ulong depth, List<ConfiguratorInterface.ServiceOffer> proxyOffers)
        {
            // The id comes from GetId, which is the hash of ChannelAccessPoint unless a subclass
            // overrides it; entries go into context.Sources.
            var sourceId = GetId();
            var unqualifiedChannelAP = ArchiveNamesConverter.Unqualify(ChannelAccessPoint);
            SOffer offerInfo;
            if( !CreateConfigOffer(unqualifiedChannelAP, sourceId, isAutoConnect, proxyOffers, out offerInfo) )
            {
                return Enumerable.Empty<SOffer>();
            }

            // Only logs when the name or id is already present; the entry is merged in regardless.
            if( context.Sources.Data.Any(ss => ss.Name == unqualifiedChannelAP || ss.ID == sourceId) )
            {
                Log.Warn("Try to write existing channel: ContextName<{0}> ChannelName<{1}> ChannelId<{2}>",
                         context.Name,
                         ChannelAccessPoint,
                         sourceId);
            }
            // Fps is -1 when useKeyFramesOnly is true and maxFramerate otherwise; AutoConnect is
            // stored as 1 or 0.
            var newSource = new MMSBC.SourceSettings
                                {
                                    Name = unqualifiedChannelAP,
                                    ID = sourceId,
                                    Fps = useKeyFramesOnly ? -1 : maxFramerate,
                                    PreRecording = bufferingTime,
                                    AutoConnect = isAutoConnect ? 1 : 0,
                                    Depth = depth,
                                };
            context.Sources.Data = context.Sources.Data.Union(new List<MMSBC.SourceSettings>{newSource}).ToArray();
            return new List<SOffer>{offerInfo};
        }

        public virtual void Dispose()
        {
            if( _stateProvider != null )
            {
                _stateProvider.Dispose();
            }
        }

        /// <summary>
        /// Uses the first proxy MediaSource whose access_point contains accessPoint. Once such a
        /// proxy exists, extOffer is ignored, and a missing or mistyped property gives default(T).
        /// Without a proxy match the value comes from extOffer; with neither, the result is
        /// default(T), which is null for string.
        /// </summary>
        public static T GetMediaSourceOfferProperty<T>(Host host, string accessPoint,
                                                      string propertyName, IEnumerable<ServiceOffer> proxyOffers,  Nullable<Offer> extOffer)
        {
            var mediaSource = proxyOffers.
                Where(offer => offer is Offers.MediaSource).Cast<Offers.MediaSource>().
                FirstOrDefault(ms => ms.access_point.Contains(accessPoint));
            if( mediaSource != null)
            {
                var offerInfo = OfferBase.ConvertToOffer(mediaSource, ObjectName.Parse(accessPoint));
                if( offerInfo.Properties.Any(prop => prop.name == propertyName) )
                {
                    var anyObject = offerInfo.Properties.First(prop => prop.name == propertyName).value;
                    if( anyObject.Value is T )
                    {
                        return (T)anyObject.Value;        
                    }
                    Log.Warn("Can't cast property <{0}> to <{1}>", anyObject, typeof(T).Name);
                    return default(T);
                }
                Log.Warn("Property <{0}> not found in media source offer for <{1}>", propertyName, accessPoint);

                return default(T);

            }
            if (extOffer.HasValue)
            {
                return extOffer.Value.GetPropertyValueAs<T>(propertyName);
            }
            Log.Warn("Offer for <{0}> not found", accessPoint);
            return default(T);
        }

        public abstract Offer[] GetOffers(Host host); 

        protected virtual Guid GetId()
        {
            return MMSBC.SourceSettings.GetHash(ChannelAccessPoint);
        }

        /// <summary>
        /// Subclasses call this at the end of their constructors, so Update and the overridden
        /// GetOffers run after the base fields they read are set.
        /// </summary>
        protected void Init()
        {
            Update();
        }

        protected SOffer ConvertToOfferInfo(ServiceOffer off)
        {
            return OfferBase.ConvertToOffer(off, ObjectName.Parse(ArchiveServiceName));
        }

        protected abstract bool CreateConfigOffer(string sourceName, Guid sourceId, bool defaultState,
                                                  List<ConfiguratorInterface.ServiceOffer> proxyOffers, out SOffer offerInfo);        

        /// <summary>
        /// Forwards the provider's event with this channel as sender.
        /// </summary>
        private void stateProvider_StateChanged(object sender, StateChangeEventArgs e)
        {
            StateChanged.Call(this, e);
        }
    }
}
