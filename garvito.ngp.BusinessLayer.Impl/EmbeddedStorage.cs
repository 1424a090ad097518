/*
 * Implements a device's embedded-storage component: it raises NotifyError on the ET_EMBEXT
 * equipment event and answers archive queries about which channels and cameras the storage
 * records. The channels bound to this storage are the media sources of "StorageSource" application
 * offers whose storage property equals this component's Name. Those names are then matched against
 * the host's cameras, resolved to a storage-source access point, or filtered by channel number.
 * Every query goes to HostImpl.TradingHelper again, and nothing is cached here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ru.MMSS;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer.Configuration.EventArgument;
using garvito.ngp.Common;
using garvito.ngp.Component;
using System.Text.RegularExpressions;
using ConfiguratorInterface;
using garvito.ngp.BusinessLayer.Archive;

namespace garvito.ngp.BusinessLayer.Impl
{
	/// <summary>
	/// Реализует функциональность работу с хранилищем.
	/// </summary>
	internal class EmbeddedStorage : EquipmentEventComponent<EmbeddedStorageUnit>,
		IEmbeddedStorage, ArchiveImpl.IArchiveDataSourceImpl
	{
		#region Events
		/// <summary>
		/// Событие об ошибке на StorageCore. 
		/// </summary>
		public event EventHandler<EmbeddedStorageErrorEventArgs> NotifyError;

		/// <summary>
		/// Вызывает события <see cref="NotifyError"/>.
		/// </summary>
		/// <param name="sender">Объект, вызвавший событие.</param>
		/// <param name="e">Параметры события</param>
		protected override void onEquipmentEvent(object sender, EquipmentStateControlChangeEventArgs e)
		{
			// The base call runs first, so TypeLastEquipmentEvent and IsActivated are already
			// updated, and EquipmentEvent already raised, when NotifyError fires.
			base.onEquipmentEvent(sender, e);
			
			if (e.Type == EEquipmentEventType.ET_EMBEXT)
			{
				// The error code passed to subscribers is the numeric value of the event type
				// itself.
				EventCallHelper.Call(NotifyError, this, new EmbeddedStorageErrorEventArgs((int)e.Type));
			}
		}
		#endregion

		#region Constructor


		/// <summary>
		/// The ipDevice serves as the owning service component, and the channel id is derived from
		/// the access point. A friendly name containing "$access_point" is dropped by the base, so
		/// DisplayName then comes from the unit.
		/// </summary>
		public EmbeddedStorage(IpDevice ipDevice, string accessPoint, string friendlyName, Common.Lazy<EmbeddedStorageUnit> embeddedStorageUnit)
			: base(ipDevice, accessPoint, accessPoint.SimpleAccessPoint2Id(), friendlyName, embeddedStorageUnit)
		{
        }
        #endregion

        #region IArchiveDataSource
        /// <summary>
        /// Keeps the host cameras whose Name equals one of this storage's media sources. An empty
        /// filter keeps all of them. The Where is deferred, so the camera filtering runs when the
        /// caller enumerates the result.
        /// </summary>
        private IEnumerable<IVideoComponent> getCamerasBy(IEnumerable<string> filterChannels)
        {        
					List<IVideoComponent> components = new List<IVideoComponent>();
					components.AddRange(Host.Cameras);
					var mediaSources = getStorageMediaSources(filterChannels).Distinct();

					return components.Where(videoComponent => mediaSources.Contains(videoComponent.Name));
        }

				private IEnumerable<string> getStorageMediaSources(IEnumerable<string> filterChannels)
				{
					var mediaSources = new List<string>();
					// The offers returned by this call are not used: the names are collected into
					// mediaSources inside the predicate, and the predicate returns true only for
					// offers it accepted.
					HostImpl.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("StorageSource"), o =>
					{
						if (o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.STORAGE, false) == Name)
						{
							var mediaSource = o.GetPropertyValueAs<string>(OffersPropertyNames.PropertyName.MEDIA_SOURCE, false);
							// A null or empty filter accepts every media source of this storage.
							// Several offers with the same media source add duplicates, which
							// getCamerasBy removes with Distinct.
							if (filterChannels == null || filterChannels.Count() == 0 || filterChannels.Contains(mediaSource))
							{
								mediaSources.Add(mediaSource);
								return true;
							}
						}
						return false;
					});
					return mediaSources;
				}

        public IEnumerable<IVideoComponent> GetAllSourceComponent()
        {
            return getCamerasBy(Enumerable.Empty<string>());            
        }

        public IEnumerable<IVideoComponent> GetSourceComponentBy(IArchiveBinding binding)
        {            
            // The binding's access points act as the channel filter, so an empty set means all
            // cameras of this storage.
            return getCamerasBy(binding.AccessPoints);
        }

        /// <summary>
        /// A true result only means a matching offer with an access point exists. The
        /// config-container lookup sits in the Robust factory delegate and is not run here.
        /// </summary>
        public bool TryGetStorageSource(string mediaSource, out Robust<StorageSource> storageSource)
        {
            string storageSourceAP = String.Empty;
            if (TryGetStorageSource(mediaSource, out storageSourceAP))
                storageSource = new Robust<StorageSource>(
                    () => { return HostImpl.AdminHelper.ConfigContainer.FindExternalObject(storageSourceAP) as StorageSource; }                    
                );
            else
            {
                storageSource = null;
                return false;
            }

            return true;
        }

        public bool TryGetStorageSource(string mediaSource, out String storageSource)
        {
            storageSource = String.Empty;
            // The filter keys name offer fields, so only offers for this storage and exactly this
            // media source match.
            var filter = new Dictionary<string, string> { { "storage", Name }, { "mediaSource", mediaSource } };
            var offers = HostImpl.TradingHelper.GetApplicationOffersByFieldsValue(ThOfferType.Make("StorageSource"), filter);
            // When several offers match, only the first one is read.
            if (offers.Length > 0)
            {
                storageSource = offers[0].GetPropertyValue("access_point", false) as String;                
            }

            // Success means a non-empty access point was read, so an offer without an access point
            // still counts as not found.
            return storageSource != String.Empty;
        }
        public IEnumerable<string> GetAllChannels()
        {
            return getStorageMediaSources(Enumerable.Empty<string>());
        }
        #endregion

        /// <summary>
        /// Only a three-part, colon-separated access point filters channels; its middle part must
        /// parse as an integer, or int.Parse throws. Example: for "x:2:y", num is 2, so
        /// "...video:2:0" and "...audio:2" are kept, but "...video:21" is not, because after the
        /// number the pattern requires ':' or the end.
        /// </summary>
        public IEnumerable<string> GetSourcesForChannel(string accessPoint)
        {
            List<string> result = new List<string>();
            string[] parts = accessPoint.Split(':');
            if (parts.Count() == 3)
            {
                int num = int.Parse(parts[1]);
                foreach (string item in this.GetAllChannels())
                {
                    if (Regex.Match(item, ".*video:" + num.ToString() + "(:.*|$)").Success ||
                        Regex.Match(item, ".*audio:" + num.ToString() + "(:.*|$)").Success ||
                        Regex.Match(item, ".*textEvent:" + num.ToString() + "(:.*|$)").Success)
                    {
                        result.Add(item);
                    }
                }
            }
            else
            {
                // Any other number of parts returns every channel unfiltered.
                return this.GetAllChannels();
            }
            return result;
        }
    }
}
