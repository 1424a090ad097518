/*
 * Builds and keeps a backup channel for one archive. It finds the trading offer for the channel's
 * storage source and tracks the reserve source that the channel fills gaps from. On save, it
 * writes a BackupSourceSettings entry and returns a BackupSource offer. Construction runs Update
 * through Init, which queries GetOffers and then refreshes ReserveSourceName and the BackupSrc
 * lookup. SaveChannel takes the id from GenerateStorageSourceId and asks CreateConfigOffer for
 * origin and MIME type; it appends to context.Backups only after that succeeds. CreateConfigOffer
 * may search another host of the domain when the local host cannot supply these values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl.Bindings;

using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using omg.org.CORBA;
using omg.org.CosNaming;
using omg.org.CosTrading;
using Drarerex.Ngp.BusinessLayer.Configuration;
using ConfiguratorInterface;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using garvito.ru.MMSS;
using SettingsProperty = Drarerex.Ngp.BusinessLayer.Configuration.ISettingsProperty;
using SettingsPropertyValue = Drarerex.Ngp.BusinessLayer.Configuration.ISettingsPropertyValue;
using ThOfferType = ConfiguratorInterface.ThOfferType;
using MMSBC = MMSTORAGE_CONFIGURATOR;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    internal class BackupChannel : BaseChannel
    {
        #region props
        /// <summary>
        /// Set by the constructor, then replaced by Update whenever the current storage source
        /// offer carries RESERVE_SOURCE.
        /// </summary>
        public string ReserveSourceName { get; protected set; }
        /// <summary>
        /// Holds a delegate that resolves the storage source object by access point; stays null
        /// until Update sees an offer with RESERVE_SOURCE.
        /// </summary>
        public Robust<BackupSource> BackupSrc { get; protected set; }
        #endregion
        /// <summary>
        /// Конструктор для блокирующего бэкапа 
        /// </summary>
        /// <param name="bindingName">Имя привязки плагина из которого инициализируется бэкап. </param>
        /// <param name="reserveSource">Имя сервиса источника в котором закрываются дыры</param>
        /// <param name="channelAccessPoint">Имя сервиса источника по которому будут строиться файловые имена (backup / original) </param>
        /// <param name="originAccessPoint">Имя сервиса источника в котором открыта к ним сессия.</param>
        /// <param name="archiveName">Имя хост сервиса с которым работаем.</param>
        /// <param name="host">Корневой компонент</param>
        public BackupChannel(string bindingName,
                             string reserveSource,
                             string channelAccessPoint,
                             string originAccessPoint,
                             string archiveName,
                             Host host
                             )
            : base(bindingName, channelAccessPoint, originAccessPoint, archiveName, host)
        {
            // Update is virtual and runs here while BackupSrc is still null, so the first offer
            // with RESERVE_SOURCE always builds the lookup.
            Init();
            // This runs after Init, so the constructor argument wins over any RESERVE_SOURCE value
            // the first Update read; later Update calls can replace it again.
            ReserveSourceName = reserveSource;
            
        }
        /// <summary>
        /// Обновление установок
        /// Вытягиваем название на источник сэмплинга ReserveSource из transport source, при условии что имя источника сэмплинга отличается от того, которое уже есь у нас (отличаеться в случае переключения)
        /// На нём создаем перехватчик транспорт манифеста(события смены сэмплинга)
        /// </summary>
        public override void Update()
        {
            // Captured before base.Update replaces StorageSourceOffer, so a change of access point
            // can be detected afterwards; it is empty when there was no offer.
            var oldStorageSourceAP = StorageSourceOffer.HasValue
                                         ? StorageSourceOffer.Value.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.ACCESS_POINT)
                                         : string.Empty;

            // When no offers exist, base.Update clears StorageSourceOffer, and ReserveSourceName
            // and BackupSrc keep their previous values.
            base.Update();
            if (StorageSourceOffer.HasValue)
            {
                // пробуем вытянуть имя сэмплинг бэкапа из транспортного предложения
                if (StorageSourceOffer.Value.ContainsProperty(OffersPropertyNames.PropertyName.RESERVE_SOURCE))
                {
                    ReserveSourceName = StorageSourceOffer.Value.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.RESERVE_SOURCE);
                    var newStorageSourceAP = StorageSourceOffer.Value.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.ACCESS_POINT);
                    
                    // The lookup is rebuilt only when the access point changed or none exists yet.
                    // Example: old AP 'a' and new AP 'a' with BackupSrc already set keeps the
                    // current lookup.
                    if (newStorageSourceAP != oldStorageSourceAP || BackupSrc == null)
                    {
                        BackupSrc = new Robust<BackupSource>(
                            delegate {
                                // The as-cast yields null when the found object is not a
                                // BackupSource; the closure keeps the access point of the offer
                                // that created it.
                                return ((IAdminHelper)Host.AdminHelper).ConfigContainer.FindExternalObject(newStorageSourceAP) as BackupSource;
                            });
                    }
                }
            }            
        }

        /// <summary>
        /// Получить предложения трейдера по архиву и источнику сервиса.
        /// Т.к. архив может предоставлять как блокирующий бэкап, так и сэмплинг
        /// То мы пробуем получить предложения блокирующего бэкапа, а если их нету, то сэмплинга.
        /// Есть так же проверка что источник из которого происходит бэкап это один из источников сэмплинга (в других случаях непонятно самопереключение делать или сделать исключение)
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public override Offer[] GetOffers(Host host)
        {
            // Both queries require the origin to equal OriginAccessPoint and STORAGE to equal
            // ArchiveName, so offers of other archives are ignored.
            Offer[] offers = host.TradingHelper.GetApplicationOffersByPredicate(
                                ThOfferType.Make(ArchiveBindingSourceType.BackupSource.ToString()),
                                o => o.GetOrigin() == OriginAccessPoint &&
                                     o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.STORAGE) == ArchiveName);

            // Falls back only when the backup query returned null or nothing; the
            // REPLICATION_SOURCE filter keeps plain storage sources out.
            if( offers == null || offers.Length == 0 )
            {
                offers = host.TradingHelper.GetApplicationOffersByPredicate(
                                ThOfferType.Make(ArchiveBindingSourceType.StorageSource.ToString()),
                                o => o.GetOrigin() == OriginAccessPoint &&
                                     o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.STORAGE) == ArchiveName &&
                                     o.ContainsProperty(OffersPropertyNames.PropertyName.REPLICATION_SOURCE));
            }            

            return offers;
        }

        protected override Guid GetId()
        {
            // Uses the current ReserveSourceName, so the id changes when Update switches the
            // reserve source.
            return GenerateStorageSourceId(ChannelAccessPoint, ReserveSourceName, this.Host);
        }

        /// <summary>
        /// Hashes media origin, replication source and the camera's folder into one Guid, and the
        /// same inputs always give the same id. Example: origin 'cam1', source 'r1' and no camera
        /// named 'cam1' hash the text 'cam1r1'. Because the parts are joined with no separator,
        /// ('cam','1r1') hashes the same text.
        /// </summary>
        public static Guid GenerateStorageSourceId(string mediaOrigin, string replicationSource, Host host)
        {
            var folderForStorageSource = string.Empty;
            // Only the first camera whose Name exactly equals mediaOrigin is used; with no match
            // the folder part stays empty.
            var camera = host.Cameras.FirstOrDefault(c => c.Name == mediaOrigin);
            if (camera != null)
            {
                folderForStorageSource = GetPropertyValue(camera.RegistrationStreamingSettings, "folder");
            }
            return MMSBC.SourceSettings.GetHash(mediaOrigin + replicationSource + folderForStorageSource);
        }

        /// <summary>
        /// Один из способов получить свойство в ISettings
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetPropertyValue(ISettings settings, string name)
        {
            // Returns on the first key in enumeration order whose name ends with the given text,
            // ignoring case, so a key ending in 'Subfolder' also matches 'folder'.
            foreach (var property in settings.PropertiesValue)
            {
                if (property.Key.Name.EndsWith(name, StringComparison.OrdinalIgnoreCase))
                {
                    return property.Value.Value.ToString();
                }
            }
            // An empty string also serves as "not found", so an empty value and a missing property
            // look the same to callers.
            return string.Empty ;
        }

        public override IEnumerable<SOffer> SaveChannel(MMSBC.ContextSettings context,
                                                        bool isAutoConnect,
                                                        float maxFramerate,
                                                        bool useKeyFramesOnly,
                                                        uint bufferingTime,
                                                        ulong depth,
                                                        List<ServiceOffer> proxyOffers)
        {
            var sourceId = GetId();
            
            // Settings and offers use the name relative to the archive; CreateConfigOffer
            // qualifies it again for trading lookups.
            var unqualifiedChannelAP = ArchiveNamesConverter.Unqualify(ChannelAccessPoint);            
            SOffer offerInfo;
            if (!CreateConfigOffer(unqualifiedChannelAP, sourceId, isAutoConnect, proxyOffers, out offerInfo))
            {
                return Enumerable.Empty<SOffer>();
            }

            // The check by name or id only logs; the new entry is still merged in below.
            if (context.Backups.Data.Any(ss => ss.Name == unqualifiedChannelAP || ss.ID == sourceId))
            {
                Log.Warn("Try to write existing channel: ContextName<{0}> ChannelName<{1}> ChannelId<{2}>",
                         context.Name,
                         ChannelAccessPoint,
                         sourceId);
            }

            // With useKeyFramesOnly true, Fps is -1 whatever maxFramerate is; with false and
            // maxFramerate 25 it is 25. AutoConnect is stored as 1 or 0.
            var eventsSourceSettings = new MMSBC.BackupSourceSettings
            {
                Name = unqualifiedChannelAP,
                ID = sourceId,
                Fps = useKeyFramesOnly ? -1 : maxFramerate,
                PreRecording = bufferingTime,
                AutoConnect = isAutoConnect ? 1 : 0,
                ReserveSource = ReserveSourceName,
                Depth = depth
            };

            // Union builds a new array from the old entries plus the new one; whether an equal
            // entry is dropped depends on BackupSourceSettings equality.
            context.Backups.Data = context.Backups.Data.Union(new List<MMSBC.BackupSourceSettings> { eventsSourceSettings })
                                                        .ToArray();
            return new List<SOffer> { offerInfo };
        }

        protected override bool CreateConfigOffer(string sourceName, Guid sourceId, bool defaultState, List<ServiceOffer> proxyOffers, out SOffer offerInfo)
        {
            var qOrigin = ArchiveNamesConverter.Qualify(sourceName);
            var mediaSourceOffer = Host.TradingHelper.GetOneApplicationOfferByAccessPoint(
                                        ThOfferType.Make("MediaSource"),
                                        qOrigin);

            // GetMediaSourceOfferProperty checks proxy offers first; the local MediaSource offer
            // is used only when no proxy MediaSource matches.
            var origin =
                GetMediaSourceOfferProperty<string>(
                    Host, qOrigin, OffersPropertyNames.PropertyName.ORIGIN, proxyOffers, mediaSourceOffer);
            var mimeType = GetMediaSourceOfferProperty<string>(
                                    Host,
                                    qOrigin,
                                    OffersPropertyNames.PropertyName.MIME_TYPE,
                                    proxyOffers,
                                    mediaSourceOffer);
            // A missing value starts a second search on the host named in the source path, because
            // the media source may be registered on another server of the domain.
            if (string.IsNullOrEmpty(origin) || string.IsNullOrEmpty(mimeType))
            {
                Log.Warn("Can't get origin<{0}> or mimetype<{1}> from <{2}>, proxy offers count <{3}>, sourceName <{4}>",
                            origin, mimeType, Host.Name, proxyOffers.Count, sourceName);
                offerInfo = new SOffer();
                if (Host.Domain == null)
                {
                    return false;
                }

                var path = CorbaHelpers.StringToCosName(sourceName);
                // Gives up when the path has one component or its second component is this host,
                // where the search already failed. Example: 'srv2' on host 'srv1' continues.
                if (path.Count() <= 1 || path[1].id == Host.Name)
                {
                    return false;
                }

                var srcHostName = path[1].id;
                Log.Warn("Try to find offers in {0}", srcHostName);
                // The domain's hosts are matched by exact name; a match that is not a Host
                // instance also ends the search.
                var hostForPath = Host.Domain.Hosts.FirstOrDefault(h => h.Name == srcHostName) as Host;
                if (hostForPath == null)
                {
                    return false;
                }

                mediaSourceOffer = hostForPath.TradingHelper.
                                           GetOneApplicationOfferByAccessPoint(ThOfferType.Make("MediaSource"),
                                                                               qOrigin);
                origin = GetMediaSourceOfferProperty<string>(
                                                             hostForPath, qOrigin,
                                                            OffersPropertyNames.PropertyName.ORIGIN, proxyOffers,
                                                            mediaSourceOffer);
                mimeType = GetMediaSourceOfferProperty<string>(
                                                                hostForPath,
                                                                qOrigin, OffersPropertyNames.PropertyName.MIME_TYPE,
                                                                proxyOffers, mediaSourceOffer);
                if (string.IsNullOrEmpty(origin) || string.IsNullOrEmpty(mimeType))
                {
                    return false;
                }
            }

            Log.Info("Successfully found <{0}>, <{1}>", origin, mimeType);
            // The offer names the archive's EventSupplier and MultimediaStorage services and
            // carries the storage source id built from sourceId, plus ReserveSourceName and
            // BindingName.
            var offer = new Offers.BackupSource(
                defaultState, sourceName, MMSBC.Configuration.MakeStorageSourceId(sourceId),
                origin, mimeType,
                ArchiveServiceName + "/EventSupplier",
                ArchiveServiceName + "/MultimediaStorage",
                ReserveSourceName,
                BindingName);
            
            offerInfo = ConvertToOfferInfo(offer);
            return true;
        }
    }
}
