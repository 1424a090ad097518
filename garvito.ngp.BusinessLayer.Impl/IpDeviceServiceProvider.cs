/*
 * Builds, inspects and deletes IP device configuration units on a host. Create builds a
 * DeviceUnit, or a GrpcDeviceUnit when the vendor or driver is "ACFA", and can report each child
 * component through a callback. It then creates players and decoders for the unit's equipment,
 * puts the device into the first group of a groups snapshot, saves the unit and raises
 * group-changed events. Delete works the other way: it removes cameras, restores and drops
 * association links on other devices, stops and deletes server objects, and disposes the device.
 * The discovery provider is created lazily under _locker, and that is the only mutable field.
 */
using System.Collections.Concurrent;
using System;
using System.Collections.Generic;
using System.Linq;
using ConfiguratorInterface;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using garvito.ngp.BusinessLayer.Global;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class IpDeviceServiceProvider : TypedServiceProvider<IIpDevice>
    {
        #region private fields

        /// <summary>
        /// Stays null until DiscoveryProvider is first read, and is then reused for the lifetime of
        /// the provider.
        /// </summary>
        private IpDeviceDiscoveryProvider _ipDeviceDiscoveryProvider;
		/// <summary>
		/// Guards only the lazy creation of _ipDeviceDiscoveryProvider.
		/// </summary>
		private readonly object _locker;
		private const bool DEFAULT_IPDEVICE_STARTUP_ENABLED = false;
		private const bool DEFAULT_VIDEODECODER_STARTUP_ENABLED = true;
		/// <summary>
		/// Third segment of "SourceEndpoint.video:{channel}:{index}" for the registration stream,
		/// so channel 0 gives "SourceEndpoint.video:0:0".
		/// </summary>
		private const int REGISTRATION_STREAMING_INDEX = 0;
		/// <summary>
		/// Index of the live stream, used only for channels that report multi-stream support, so
		/// channel 0 gives "SourceEndpoint.video:0:1".
		/// </summary>
		private const int LIVE_STREAMING_INDEX = 1;
        #endregion

		/// <summary>
		/// Exposes the base class HostImpl under the type Host, which the rest of the class uses
		/// for uids, helpers and collections.
		/// </summary>
		public Host Host { get { return HostImpl; } }

        #region .ctor

		public IpDeviceServiceProvider(Host host) : base(host)
        {
			_locker = new object();
        }

        #endregion

        #region base abstract members overriding

        public override IDiscoveryProvider DiscoveryProvider
        {
            get
            {
                // The lock ensures that concurrent first reads create a single
                // IpDeviceDiscoveryProvider instead of racing on the null check.
                lock(_locker)
                {
                    if (_ipDeviceDiscoveryProvider == null)
                    {
                        _ipDeviceDiscoveryProvider = new IpDeviceDiscoveryProvider(this);
                    }
                    return _ipDeviceDiscoveryProvider;
                }
            }
        }

        public override IConfigurableFactoryMethod CreateFactoryMethod()
        {

            // The factory starts with an empty display name and display id.
            var val = new DeviceFactoryParams { DisplayName = String.Empty, DisplayId = String.Empty };
            return new IpDeviceConfigurableFactoryMethod(this, val);
        }

        /// <summary>
        /// Builds a temporary unit with a fixed object id only to read the detector types of its
        /// first video channel. The unit is never saved here. The method returns an empty sequence
        /// when the driver exposes no video channels.
        /// </summary>
        internal IEnumerable<IUnitCollectionItemFactory> GetToKnowPossibleDetectorTypes(string driverName, Version version, string vendor, string model, string firmware, string deviceDescription, string login, string password)
        {
            // Only driverName picks the gRPC unit type here, while Create also checks the vendor.
            var devUnit = driverName == "ACFA"
                ? (DeviceUnit)new GrpcDeviceUnit("ACFA.858585", driverName, version, vendor, model, deviceDescription, login, password, firmware,
                                                 Host.MainEventChannelAccessPoint, Host.AdminHelper, Host.TradingHelper, (ILicenseRestrictionCheckerInternal)Host.Domain.LicenseRestrictionChecker)
                : new DeviceUnit("DeviceIpint.858585", driverName, version, vendor, model, deviceDescription, login, password, firmware,
                          Host.MainEventChannelAccessPoint, Host.AdminHelper, Host.TradingHelper, (ILicenseRestrictionCheckerInternal)Host.Domain.LicenseRestrictionChecker);
            
            if(devUnit.VideoChannels.Count > 0)
            {
                 // FirstOrDefault cannot return null here, because Count was checked just above.
                 return devUnit.VideoChannels.FirstOrDefault().Detectors.SupportedTypes;
            }

            return Enumerable.Empty<IUnitCollectionItemFactory>();
        }

        public void Create(string displayName, string displayNameShort, string serverId, string driverName, Version version, string vendor, string model, string firmware, 
            string dns, ushort port, string login, string password, string mac, bool blockingConfiguration, 
            double glLatitude, double glLongitude, double glAzimuth, string deviceDescription, ComponentCreationParameters callback)
        {
            // Create keeps a fixed order: build the unit, run the callback, create the dependent
            // objects, save the unit, and send group events last.
            Log.Info("Start create device {0} {1} {2}", vendor, model, firmware);
            var dispNameShort = displayNameShort;
            // A device counts as ACFA when either the vendor or the driver equals "ACFA", and that
            // choice decides both the ngp type and the unit class.
            bool acfaDevice = vendor == "ACFA" || driverName == "ACFA";
            string ngpType = acfaDevice ? NgpApplicationUnit.GetNgpType<GrpcDeviceUnit>() : NgpApplicationUnit.GetNgpType<DeviceUnit>(); 
            // A null or empty short name is replaced by an id the host suggests for this ngp type,
            // so the uid below always has an id part.
            if (string.IsNullOrEmpty(dispNameShort))
            {
                dispNameShort = Host.GetSuggestedObjectId(ngpType);
            }

            // The unit's object name comes from the chosen ngp type and the short name. Video
            // endpoints below are derived from this value.
            var udi = Host.CreateUid(ngpType, dispNameShort);

            DeviceUnit unit;
            if (!acfaDevice)
            {
                // A plain device unit starts disabled, and onComponentCreating may change Enabled.
                // Geo-location is set only on this branch.
                unit = new DeviceUnit(udi, driverName, version, vendor, model, deviceDescription, login, password, firmware,
                                            this.Host.MainEventChannelAccessPoint,
                    Host.AdminHelper, Host.TradingHelper, (ILicenseRestrictionCheckerInternal)Host.Domain.LicenseRestrictionChecker)
                {
                    DisplayName = displayName,
                    DisplayNameShort = dispNameShort,
                    IPAddress = dns,
                    IPPort = port,
                    MACAddress = mac,
                    Enabled = false,
                    BlockingConfiguration = blockingConfiguration,
                    GeoLocationLatitude = glLatitude,
                    GeoLocationLongitude = glLongitude,
                    GeoLocationAzimuth = glAzimuth
                };
            }
            else
            {
                // A gRPC unit starts enabled and does not receive the geo-location values.
                unit = new GrpcDeviceUnit(udi, driverName, version, vendor, model, deviceDescription, login, password, firmware,
                                            Host.MainEventChannelAccessPoint,
                    Host.AdminHelper, Host.TradingHelper, (ILicenseRestrictionCheckerInternal)Host.Domain.LicenseRestrictionChecker)
                {
                    DisplayName = displayName,
                    DisplayNameShort = dispNameShort,
                    IPAddress = dns,
                    IPPort = port,
                    MACAddress = mac,
                    Enabled = true,
                    BlockingConfiguration = blockingConfiguration
                };
            }
            // The callback sees the unit and all its children before any decoder is created or the
            // unit is saved, so any change it makes to the Enabled flags is persisted by
            // unit.Save.
            if (callback != null)
                onComponentCreating(unit, callback);

            // Создание устройств
            foreach (SpeakerUnit speaker in unit.Speakers)
            {
                // Each speaker gets its own AVI file player object, saved at once and bound to the
                // speaker's uid.
                var sourceObjectName = Host.CreateUid(GlobalConsts.AVI_FILE_PLAYER);
                var avi = new AVIFilePlayerUnit(Host.AdminHelper, sourceObjectName, speaker.GetUid(), Host.MainEventChannelAccessPoint, true);
                avi.Save();
            }


            var groupIds = new List<string>();

            Group group = null;
            // A failure while reading groups is logged and swallowed. The device is then created
            // with no group membership and no group events.
            try
            {
                var groupSnapshot = Host.Domain.GroupsManager.MakeSnapshot(false);
                // Only the first group of the list returned for 0 is used, and group stays null
                // when that list is empty.
                var groupList = groupSnapshot.Get(0);
                if (groupList.Count() > 0)
                    group = groupList.First();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "device<{0}>", udi);
            }

            Log.Debug("creating device with {0} video channels", unit.VideoChannels.Count);
            if (unit.VideoChannels.Count > 0)
            {
                foreach (var unitVideoChannel in unit.VideoChannels)
                {
                    // For a channel with id 2 this gives "SourceEndpoint.video:2:0". That access
                    // point replaces the one in the device uid to form the full endpoint name.
                    var orig = string.Format(format: "SourceEndpoint.video:{0}:{1}", arg0: unitVideoChannel.ChannelId, arg1: REGISTRATION_STREAMING_INDEX);
                    ObjectName objectName = ObjectName.Parse(udi).ReplaceAccessPoint(orig);
                    var origFull = objectName.ToString();
                    groupIds.Add(origFull);
                    // When a device has video channels, group membership is recorded per
                    // registration endpoint, not for the device uid.
                    if (group != null) unit.AddMembership(group.Id, origFull);
                    // The registration decoder uses the registration endpoint as both origin and
                    // source.
                    var videoDecoder = createVideoDecoder(origFull, origFull);
                    Log.Debug("unit for video decoder {0} created", videoDecoder.GetUid());


                    VideoDecoderUnit streamDecoder = videoDecoder;

                    // For a multi-stream channel a second decoder is saved. Its origin is still
                    // the registration endpoint, but its source is the live endpoint, so the two
                    // decoders share one origin.
                    if (unitVideoChannel.IsMultyStreamAvailable)
                    {
                        var src = string.Format(format: "SourceEndpoint.video:{0}:{1}", arg0: unitVideoChannel.ChannelId, arg1: LIVE_STREAMING_INDEX);
                        objectName = ObjectName.Parse(udi).ReplaceAccessPoint(src);
                        var srcFull = objectName.ToString();
                        streamDecoder = createVideoDecoder(origFull, srcFull);
                        Log.Debug("unit for video decoder {0} created", streamDecoder.GetUid());
                    }
                }
            }
            else if (group != null)
            {
                // A device without video channels joins the group under its own uid. No
                // group-changed event is sent for this membership, because groupIds stays empty.
                unit.AddMembership(group.Id, udi);
            }

            // Each microphone gets a saved audio decoder whose origin and source are both the
            // microphone uid.
            foreach (MicrophoneUnit microphone in unit.Microphones)
            {
                var origin = microphone.GetUid();
                var decoderObjectName = Host.CreateUid(NgpApplicationUnit.GetNgpType<AudioDecoderUnit>());
                var audioDecoderUnit = new AudioDecoderUnit(Host.AdminHelper, decoderObjectName, false)
                {
                    DisplayName = ObjectName.Parse(decoderObjectName).ObjectTypeDotId,
                    Origin = origin,
                    Source = origin,
                    Enabled = true
                };
                audioDecoderUnit.Save();
            }

            // Text event sources are enabled before unit.Save, so the flag is stored with the
            // unit.
            foreach (TextEventSourceUnit item in unit.TextEventSources)
            {
                item.Enabled = true;
            }

            // The unit is saved only after its decoders, players and memberships exist.
            unit.Save();

            // Events go out only for the video endpoints collected in groupIds, once each, and
            // always to the same single group.
            if (group != null)
            {
                foreach (var groupId in groupIds)
                {
                    if (group != null)
                        Host.SendGroupChangedEvent(groupId, group.Id, true);
                }

            }
            Log.Info("Creating device {0} {1} {2} finished", vendor, model, firmware);
        }

        /// <summary>
        /// Creates, names and saves one video decoder. Its DisplayName is the type.id part of its
        /// new object name.
        /// </summary>
        VideoDecoderUnit createVideoDecoder(string origin, string source)
        {
            var decoderObjectName = Host.CreateUid(NgpApplicationUnit.GetNgpType<VideoDecoderUnit>());
            var videoDecoderUnit = new VideoDecoderUnit(Host.AdminHelper, decoderObjectName, false)
            {
                DisplayName = ObjectName.Parse(decoderObjectName).ObjectTypeDotId,
                Origin = origin,
                Source = source,
                Enabled = true
            };
            videoDecoderUnit.Save();
            return videoDecoderUnit;
        }

        /// <summary>
        /// Reports the unit and its children to the callback in a fixed order: device (for
        /// multi-channel devices), cameras, microphones, telemetries, the device again for IO-only
        /// devices, IO channels with rays and relays, speakers, text sources, embedded storages,
        /// and finally device nodes. Both arguments must be non-null.
        /// </summary>
        private void onComponentCreating(DeviceUnit deviceUnit, ComponentCreationParameters callback)
        {
            GuardBl.ArgumentNotNull(deviceUnit, "deviceUnit");
            GuardBl.ArgumentNotNull(callback, "callback");
            // A device with two or more video channels is reported as an IIpDevice before its
            // cameras. A single-channel device is not reported as a device on this path.
            if (deviceUnit.VideoChannels.Count > 1)
                callback(new ComponentCreationParametersImpl(deviceUnit, typeof(IIpDevice)));
            foreach (var unitVideoChannel in deviceUnit.VideoChannels)
            {
                    callback(new ComponentCreationParametersImpl(unitVideoChannel, typeof(ICamera)));
                  
                // With at most one channel, the device's Enabled flag copies that channel's
                // Enabled value after the callback has seen the channel.
                if (deviceUnit.VideoChannels.Count <= 1)
                    deviceUnit.Enabled = unitVideoChannel.Enabled;
            }

            foreach (MicrophoneUnit unit in deviceUnit.Microphones)
            {
                callback(new ComponentCreationParametersImpl(unit, typeof(IMicrophone)));
            }
            foreach (TelemetryUnit unit in deviceUnit.Telemetries)
            {
                callback(new ComponentCreationParametersImpl(unit, typeof(ITelemetry)));
            }

            // b marks an IO-only device: no video channels and at least one IO device. Such a
            // device is reported as an IIpDevice, and it and each IO channel are enabled.
            bool b = deviceUnit.VideoChannels.Count == 0 && deviceUnit.IoDevices.Count != 0;
            if (b)
                callback(new ComponentCreationParametersImpl(deviceUnit, typeof(IIpDevice)));

            foreach (IoDeviceUnit unit in deviceUnit.IoDevices)
            {
                if (b)
                {
                    deviceUnit.Enabled = true;
                    unit.Enabled = true;
                }
                callback(new ComponentCreationParametersImpl(unit, typeof(IIoDeviceChannel)));
                foreach (RayUnit ray in unit.Rays)
                {
                    callback(new ComponentCreationParametersImpl(ray, typeof(IRay)));
                }
                foreach (RelayUnit relay in unit.Relays)
                {
                    callback(new ComponentCreationParametersImpl(relay, typeof(IRelay)));
                }
            }

            foreach (SpeakerUnit unit in deviceUnit.Speakers)
            {
                callback(new ComponentCreationParametersImpl(unit, typeof(ISpeaker)));
            }


            foreach (TextEventSourceUnit unit in deviceUnit.TextEventSources)    
            {
                callback(new ComponentCreationParametersImpl(unit, typeof (ITextEventSource)));
            }
            foreach (EmbeddedStorageUnit unit in deviceUnit.EmbeddedStorages)
            {
                // A license refusal for one embedded storage is logged and skipped, so the rest of
                // the creation continues. Any other exception propagates.
                try
                {
                    callback(new ComponentCreationParametersImpl(unit, typeof(IEmbeddedStorage)));
                }
                catch(LicenseRestrictionException ex)
                {
                    Log.Warn("License failed on embedded storage creating, error: {0}", ex.ToString());
                }
            }

            foreach (var node in deviceUnit.DeviceNodes)
            {
                deviceNodesCallback(node, callback);
            }
        }

        /// <summary>
        /// Walks the node tree depth-first and reports each parent before its children. Recursion
        /// depth equals the depth of the tree.
        /// </summary>
        private void deviceNodesCallback(DeviceNodeUnit node, ComponentCreationParameters callback)
        {
            GuardBl.ArgumentNotNull(node, "node");
            GuardBl.ArgumentNotNull(callback, "callback");
            callback(new ComponentCreationParametersImpl(node, typeof(IDeviceNode)));
            foreach (var childNode in node.ChildNodes )
            {
                deviceNodesCallback(childNode, callback);
            }
        }

        /// <summary>
        /// Collects the names of this device's microphones, speakers, IO rays and relays, direct
        /// rays and relays, and text sources. It then removes links to those names from Association
        /// offers owned by other devices.
        /// </summary>
        private void deleteAssociations(IpDevice ipDevice)
        {
            var accessPointsList = new List<string>();

            foreach (IMicrophone microphone in ipDevice.EquipmentRaw.Microphones)
            {
                accessPointsList.Add(microphone.Name);
            }
            foreach (ISpeaker speaker in ipDevice.EquipmentRaw.Speakers)
            {
                accessPointsList.Add(speaker.Name);
            }

            foreach (var ioDevice in ipDevice.EquipmentRaw.IoDeviceChannels)
            {
                foreach (var ioDeviceRay in ioDevice.Rays)
                {
                    accessPointsList.Add(ioDeviceRay.Name);
                }
                foreach (var ioDeviceRelay in ioDevice.Relays)
                {
                    accessPointsList.Add(ioDeviceRelay.Name);
                }
            }
            foreach (var ray in ipDevice.EquipmentRaw.Rays)
            {
                accessPointsList.Add(ray.Name);
            }
            foreach (var relay in ipDevice.EquipmentRaw.Relays)
            {
                accessPointsList.Add(relay.Name);
            }
            foreach (ITextEventSource textEventSource in ipDevice.EquipmentRaw.TextEventSources)
            {
                accessPointsList.Add(textEventSource.Name);
            }

            // With nothing collected, the trader is not queried at all.
            if (accessPointsList.Count > 0)
            {
                var offers =
                HostImpl.TradingHelper.GetApplicationOffersByPredicate(
                    ThOfferType.Make("Association"),
                    new FilterPredicate(offer =>
                    {
                        var prop = Trading.GetPropertyValueAs<string>(offer, OffersPropertyNames.
                            PropertyName.ACCESS_POINT);
                        
                        // Removing the access point from an offer's ACCESS_POINT gives the name of
                        // the owning device, and offers owned by this device are filtered out.
                        var ap = ObjectName.Parse(prop).ReplaceAccessPoint(String.Empty).ToString();
                        
                        if(ap == ipDevice.Name)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }));
                foreach (var offer in offers)
                {
                    var links = Trading.GetPropertyValueAs<string[]>(offer, "object_ids");
                    foreach (var link in links)
                    {
                        // Each collected name is removed once it matches, so only its first
                        // matching link is deleted. Both loops stop early once every name has been
                        // handled.
                        if (accessPointsList.Count == 0)
                            break;
                        if(accessPointsList.Contains(link))
                        {
                            accessPointsList.Remove(link);
                            string assAP = Trading.GetPropertyValueAs<string>(offer, OffersPropertyNames.PropertyName.ACCESS_POINT);
                            var assName = ObjectName.Parse(assAP).ReplaceAccessPoint(String.Empty).ToString();
                            // A lookup that finds nothing, or finds something other than an
                            // IpDevice, leaves that link in place.
                            var ipDev = Host.IpDevices.Lookup(assName) as IpDevice;

                            if(ipDev != null)
                            {
                                if (ipDev.EquipmentRaw.VideoChannels.Any())// если у устройства несколько ресурсов в ассоциации по объект айдишнику берем ресурс или если видеокамера всегда добавляем
                                    ipDev.Unit.Value.DeleteLink(ipDev.EquipmentRaw.VideoChannels.First().Name, link);
                                else
                                    ipDev.Unit.Value.DeleteLink(ipDev.Name, link);
                                // The owning device's offer configuration is saved once for each
                                // deleted link.
                                ipDev.Unit.Value.SaveMetaOffersConfig();
                            }
                        }
                    }
                    if (accessPointsList.Count == 0)
                        break;
                }

            }
        }

        /// <summary>
        /// For Association offers whose access point is the device name or one of its camera
        /// origins, adds each linked object back to the other device it belongs to.
        /// </summary>
        private void returnComponents(string ipDeviceName, List<string> cameraNames) 
        {
            // The list is copied, so appending the device name does not change the caller's list.
            List<string> accessPoints = new List<string>(cameraNames);
            accessPoints.Add(ipDeviceName);
            //получаем ассоциации трейдера по имени устройства и местам камер на нем
            List<omg.org.CosTrading.Offer> offers = HostImpl.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("Association"), new FilterPredicate(offer =>
                {
                    var prop = Trading.GetPropertyValueAs<string>(offer, OffersPropertyNames.
                        PropertyName.ACCESS_POINT);
                    // This is an exact match on the full ACCESS_POINT, while deleteAssociations
                    // compares names with the access point removed.
                    return accessPoints.Contains(prop);
                })).ToList();

            offers.ForEach(offer => 
                {
                    string prop = Trading.GetPropertyValueAs<string>(offer, OffersPropertyNames.
                        PropertyName.ACCESS_POINT);

                    var links = Trading.GetPropertyValueAs<string[]>(offer, "object_ids");
                    foreach (var link in links)
                    {
                        // The name of the device that owns the linked object. Links that point
                        // back to the device being deleted are skipped.
                        var src = ObjectName.Parse(link).ReplaceAccessPoint(String.Empty).ToString();
                        if (src != ipDeviceName) // устанавливаем ссылку только у чужих устройств
                        {
                            var ipDev = Host.IpDevices.Lookup(src) as IpDevice;
                            if(ipDev != null)
                            {
                                try
                                {
                                    if (ipDev.EquipmentRaw.VideoChannels.Any())// если у устройства несколько ресурсов в ассоциации по объект айдишнику берем ресурс или если видеокамера всегда добавляем
                                        ipDev.Unit.Value.AddLink(ipDev.EquipmentRaw.VideoChannels.First().Name, link);
                                    else
                                        ipDev.Unit.Value.AddLink(ipDev.Name, link);
                                }
                                catch (System.InvalidOperationException ex)
                                {
                                    // A failed AddLink is only logged. The configuration below is
                                    // still saved for that device.
                                    Log.Warn("Can't return link to original device: {0}", ex.Message);
                                }
                                ipDev.Unit.Value.SaveMetaOffersConfig();
                                
                            }
                        }
                    }
                    return;

                });
        }

        /// <summary>
        /// Deletion keeps a fixed order. Cameras are removed first, links are returned while the
        /// camera origins are still known, and associations are dropped before the device is
        /// stopped. Decoders, speaker state objects and text sources go next, then the server
        /// object, and finally the device is removed from this provider and disposed.
        /// </summary>
        public override void Delete(IIpDevice iipDevice)
		{
		    // Anything that is not an IpDevice becomes null here and is rejected by the guard.
		    IpDevice ipDevice = iipDevice as IpDevice;
            GuardBl.ArgumentNotNull(ipDevice, "ipDevice");
            var name = ipDevice.Name;
            
			Log.Info("Start delete ip device {0} {1}", ipDevice.DisplayId, name);
            // Several channels can share one original access point, so Distinct keeps each camera
            // lookup and returned link to a single entry.
            var origins = (from GrabberChannel channel in ipDevice.Equipment.VideoChannels select channel.OriginalAccessPoint).Distinct().ToList();
			//удаление камер
			foreach(var origin in origins)
			{
                var camera = Host.Cameras.Lookup(origin);
				if(camera != null)
				{
                    ipDevice.Host.Cameras.Remove(camera);
				}
			}
			returnComponents(ipDevice.Name, origins);

		    deleteAssociations(ipDevice);

            // Execution of the device object is stopped before its dependent objects are deleted.
            HostImpl.AdminHelper.ExecutionManager.Stop(CorbaHelpers.StringToCosName(name), true);


			foreach (var microphone in ipDevice.EquipmentRaw.Microphones)
			{
				// Audio decoders are found through trader offers whose origin is the microphone
				// name.
				DeleteDecoders(microphone.Name, "Audio");
			}

			// ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var speaker in ipDevice.EquipmentRaw.Speakers)
			{
				Log.Debug("Deleting speakers {0} ", speaker.Name);
				// For each speaker, the state-control object is stopped and then deleted.
				var notifier = speaker as AudioNotifier;
				HostImpl.AdminHelper.ExecutionManager.Stop(notifier.StateControlAP, false);
				HostImpl.AdminHelper.DeleteObject(notifier.StateControlAP);
			}

            foreach (var tesource in ipDevice.EquipmentRaw.TextEventSources)
		    {
                // Each text event source is removed through the collection of its own host.
                tesource.Host.TextEventSources.Remove(tesource);
		    }

		    // The device's server object is deleted by name, before the device leaves this
		    // provider.
		    HostImpl.AdminHelper.DeleteObject(name);

		    // Failures from here on are logged and not rethrown, so the finishing log line is
		    // always written.
		    try
		    {
                Remove(ipDevice);
		        if (ipDevice != null)
		        {
                    try
		            {
                        // Automatic rules triggered by any ray of the IO channels are removed
                        // together. An error here is logged, and Dispose still runs.
                        var allRays = ipDevice.EquipmentRaw.IoDeviceChannels.SelectMany(channel => channel.Rays).ToList();
                    (ipDevice.Host as Host).RulesPersistenceHelper.RemoveRulesForGroup(new List<IAutomaticRulesTrigger>(allRays));
		            }
		            catch (Exception ex)
		            {
                        Log.Error(ex);
		            }

                    ipDevice.Dispose();
		        }
		    }
            catch(Exception ex)
		    {
		        Log.Error(ex, "Can't not delete ip device <{0}>", name);
		    }

            Log.Info("Deleting ip device {0} {1} finished", ipDevice.DisplayId, name);
		}

		/// <summary>
		/// Finds uncompressed decoder offers for one origin, then deletes each decoder object with
		/// its access point removed. For example, "Audio" queries "AudioSource" offers with
		/// access_point "AudioDecoder".
		/// </summary>
		internal void DeleteDecoders(string origin, string sourceType)
		{
			var offerObjectType = sourceType + "Source";
			var property = new Dictionary<string, string>();
			property["origin"] = origin;
			property["compressed"] = "FALSE";
			property["access_point"] = sourceType + "Decoder";

			var offers = HostImpl.TradingHelper.GetApplicationOffersByFieldsValue(ThOfferType.Make(offerObjectType), property);

			foreach (var off in offers)
			{
				var props = Trading.ExtractProperties(off);
				var accessPoint = props["access_point"] as string;
				var oAccessPoint = ObjectName.Parse(accessPoint);
				var objectName = oAccessPoint.ReplaceAccessPoint(String.Empty);
			    deleteObject(objectName);
			}
		}

		/// <summary>
		/// Like DeleteDecoders, but it searches "VideoSource" offers with access_point
		/// "VideoEncoder" and does not filter on the compressed flag.
		/// </summary>
		internal void DeleteVideoEncoders(string mediaSource)
		{
			var property = new Dictionary<string, string>();
            property["origin"] = mediaSource;
			property["access_point"] = "VideoEncoder";

			var offers = HostImpl.TradingHelper.GetApplicationOffersByFieldsValue(ThOfferType.Make("VideoSource"), property);

			foreach (var off in offers)
			{
				var props = Trading.ExtractProperties(off);
				var accessPoint = props["access_point"] as string;
				var oAccessPoint = ObjectName.Parse(accessPoint);
				var objectName = oAccessPoint.ReplaceAccessPoint(String.Empty);

			    deleteObject(objectName);//удаление объекта делать после удаления ссылок на него
			}
		}

		/// <summary>
		/// Converts the object name to a CosName and deletes it through the admin helper.
		/// </summary>
		private void deleteObject(ObjectName name)
		{
			Log.Debug("Deleting server object {0} ", name);
			HostImpl.AdminHelper.DeleteObject(name.ToCosName());
		}
    }
    #endregion
}
