/*
 * Builds the per-device component collections on demand: video channels, microphones, speakers,
 * PTZ telemetries, I/O channels with their rays and relays, text event sources, embedded storages
 * and a tree of device nodes. Each collection is made by querying trading offers selected by the
 * device name. Each collection sits in a lazy holder whose factory is one of the discover methods,
 * so the first read of a property, or of GetService/GetProvider, runs the query. Invalidate makes
 * the holders rediscover. The update-style holders for text sources and device nodes hand the
 * existing collection back to their discover method, which merges into it. Configuration units are
 * attached through further lazy wrappers that read _ipDevice.Unit only when first needed, and
 * Dispose releases only the collections that were actually built.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Castle.Core.Internal;
using ConfiguratorInterface;
using omg.org.CosTrading;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;

namespace garvito.ngp.BusinessLayer.Impl
{
	/// <summary>
	/// Exposes each component kind both as a typed property and through the IServiceProvider-style
	/// GetService lookup.
	/// </summary>
	internal class LazyEquipmentHolder : IEquipmentHolder
	{
		public System.ComponentModel.ISite Site { get; set; }
		public event EventHandler Disposed;
		/// <summary>
		/// Taken only by Dispose, so disposal cannot run twice concurrently; discovery itself is
		/// not guarded by it.
		/// </summary>
		private readonly object _lockThis = new object();
		private readonly Host _host;
		private readonly IpDevice _ipDevice;
		private readonly garvito.ngp.Common.Lazy<TypedServiceProvider<IGrabberChannel>> _videoChannels;
		private readonly garvito.ngp.Common.Lazy<TypedServiceProvider<IMicrophone>> _microphones;
		private readonly garvito.ngp.Common.Lazy<TypedServiceProvider<ISpeaker>> _speakers;
		private readonly garvito.ngp.Common.Lazy<TypedServiceProvider<ITelemetry>> _ptzs;
		private readonly garvito.ngp.Common.Lazy<TypedServiceProvider<IIoDeviceChannel>> _ioDeviceChannels;
		private readonly garvito.ngp.Common.Lazy<TypedServiceProvider<IEmbeddedStorage>> _embeddedStorages;
		private readonly LazySoftUpdate<ITextEventSource> _textEventSources;
		private readonly LazySoftUpdate<IDeviceNode> _deviceNodes;
		/// <summary>
		/// Set only after every acquired collection was disposed, which makes later Dispose calls
		/// return immediately.
		/// </summary>
		private bool _disposed;

		// оказывать ресурсы по-новой
		public void Invalidate()
		{
			// Reset holders drop their value, so the next read rebuilds the collection from
			// scratch.
			_videoChannels.Reset();
			_microphones.Reset();
			_speakers.Reset();
			_ptzs.Reset();
			_ioDeviceChannels.Reset();
			_embeddedStorages.Reset();
			// Update holders call their discover method with the current collection, so text
			// sources already known are kept and device nodes are reused or pruned in place.
			_textEventSources.Update();
			_deviceNodes.Update();
		}

		public LazyEquipmentHolder(IpDevice ipDevice)
		{
			_ipDevice = ipDevice;
			// Cast with as, so a host of another type leaves _host null and the first discovery
			// that reads _host.TradingHelper throws.
			_host = ipDevice.Host as Host;

			// Nothing is queried here; each factory runs on first access of its property.
			_videoChannels = new LazySoftReset<TypedServiceProvider<IGrabberChannel>, IGrabberChannel>(discoverVideoSources);
			_microphones = new LazySoftReset<TypedServiceProvider<IMicrophone>, IMicrophone>(discoverMicros);
			_speakers = new LazySoftReset<TypedServiceProvider<ISpeaker>, ISpeaker>(discoverSpeakers);
			_ioDeviceChannels = new LazySoftReset<TypedServiceProvider<IIoDeviceChannel>, IIoDeviceChannel>(discoverIoDeviceChannels);
			_ptzs = new LazySoftReset<TypedServiceProvider<ITelemetry>, ITelemetry>(discoverTelemetries);
			_embeddedStorages = new LazySoftReset<TypedServiceProvider<IEmbeddedStorage>, IEmbeddedStorage>(discoverEmbeddedStorages);
			_textEventSources = new LazySoftUpdate<ITextEventSource>(discoverTextEventSources);
			_deviceNodes = new LazySoftUpdate<IDeviceNode>(discoverDeviceNodes);

			// Rays and Relays are plain providers created here rather than discovered; the rays
			// and relays found by discovery are attached to I/O channels instead.
			Rays = new TypedServiceProvider<IRay>();
			Relays = new TypedServiceProvider<IRelay>();
		}


		public object GetService(Type serviceType)
		{
			// Matches exact closed interface types only, so asking for a concrete
			// TypedServiceProvider<T> or any other type returns null; returning a lazy property
			// triggers its discovery.
			if (serviceType == typeof(ITypedServiceProvider<IGrabberChannel>))
				return VideoChannels;

			if (serviceType == typeof(ITypedServiceProvider<IMicrophone>))
				return Microphones;

			if (serviceType == typeof(ITypedServiceProvider<ISpeaker>))
				return Speakers;

			if (serviceType == typeof(ITypedServiceProvider<ITelemetry>))
				return PTZs;

			if (serviceType == typeof(ITypedServiceProvider<IIoDeviceChannel>))
				return IoDeviceChannels;

			if (serviceType == typeof(ITypedServiceProvider<ITextEventSource>))
				return TextEventSources;

			if (serviceType == typeof(ITypedServiceProvider<IEmbeddedStorage>))
				return EmbeddedStorages;

			if (serviceType == typeof(ITypedServiceProvider<IRay>))
				return Rays;

			if (serviceType == typeof(ITypedServiceProvider<IRelay>))
				return Relays;

			if (serviceType == typeof(ITypedServiceProvider<IDeviceNode>))
				return DeviceNodes;

			return null;
		}

		public ITypedServiceProvider<T> GetProvider<T>() where T: IComponent
		{
			// Goes through GetService, so a T without a matching branch yields null rather than an
			// exception.
			return GetService(typeof(ITypedServiceProvider<T>)) as ITypedServiceProvider<T>;
		}

		public ITypedServiceProvider<IGrabberChannel> VideoChannels
		{
			get { return _videoChannels.Value; }
		}

		public ITypedServiceProvider<IMicrophone> Microphones
		{
			get { return _microphones.Value; }
		}

		public ITypedServiceProvider<ISpeaker> Speakers
		{
			get { return _speakers.Value; }
		}

		public ITypedServiceProvider<ITelemetry> PTZs
		{
			get { return _ptzs.Value; }
		}

		public ITypedServiceProvider<IIoDeviceChannel> IoDeviceChannels
		{
			get { return _ioDeviceChannels.Value; }
		}

		public ITypedServiceProvider<ITextEventSource> TextEventSources
		{
			get { return _textEventSources.Value; }
		}

		public ITypedServiceProvider<IEmbeddedStorage> EmbeddedStorages
		{
			get { return _embeddedStorages.Value; }
		}

		public ITypedServiceProvider<IRay> Rays { get; private set; }

		public ITypedServiceProvider<IRelay> Relays { get; private set; }

		public ITypedServiceProvider<IDeviceNode> DeviceNodes
		{
			get { return _deviceNodes.Value; }
		}

		private TypedServiceProvider<IGrabberChannel> discoverVideoSources()
		{
			TypedServiceProvider<IGrabberChannel> newVideoChannels = new TypedServiceProvider<IGrabberChannel>();

			// Offers are selected by the device name followed by '/', which keeps other devices'
			// channels out.
			Offer[] offers = _host.TradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("VideoSource"), _ipDevice.Name + '/');

			foreach (Offer offer in offers)
			{
				// находим/создаем канал
				var accessPoint = Trading.GetPropertyValue(offer, "access_point", false) as string;
				// Offers without an access point are skipped; a missing origin falls back to the
				// access point itself.
				if (string.IsNullOrEmpty(accessPoint))
					continue;
				var origin = Trading.GetPropertyValue(offer, "origin", false) as string;
				if (string.IsNullOrEmpty(origin))
					origin = accessPoint;
				var channel = new GrabberChannel(_host, origin, _host.AccessPointResolver.GetLiveAccessPoint(accessPoint), accessPoint, offer);
				// If two offers share access point "cam/1", the second Remove drops the first
				// channel and only the later one stays.
				newVideoChannels.Remove(accessPoint);			// старый канал с тем же заббиваем, не выгружая его
				newVideoChannels.Add(channel, accessPoint);
			}

			return newVideoChannels;
		}


		private TypedServiceProvider<IMicrophone> discoverMicros()
		{
			TypedServiceProvider<IMicrophone> newMicros = new TypedServiceProvider<IMicrophone>();

			Offer[] offers = _host.TradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("AudioSource"), _ipDevice.Name + '/');

			foreach (Offer offer in offers)
			{
				// находим/создаем микрофон
				var accessPoint = Trading.GetPropertyValue(offer, "access_point", false) as string;
				// The lookup is deferred and captures this iteration's accessPoint; unlike video
				// sources, an offer without an access point is not skipped here.
				var unit = new garvito.ngp.Common.Lazy<MicrophoneUnit>(() => _ipDevice.Unit.Value.Microphones.Find(Utils.ComplexAccessPoint2Id(accessPoint)));
				newMicros.Add(new Microphone(_ipDevice, accessPoint, Trading.GetPropertyValue(offer, "friendly_name", false) as string, unit), accessPoint);
			}
			return newMicros;
		}

		private TypedServiceProvider<ISpeaker> discoverSpeakers()
		{
			TypedServiceProvider<ISpeaker> newSpeakers = new TypedServiceProvider<ISpeaker>();

			// An offer belongs to this device when its linked_component, with the access point
			// part removed, equals the device name.
			Offer[] speakerOffers = _host.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("AudioNotifierStateControl"),
				o => ObjectName.Parse(Trading.GetPropertyValueAs<string>(o, "linked_component", false)).ReplaceAccessPoint(string.Empty).ToString() == _ipDevice.Name);

			foreach (Offer speakerOffer in speakerOffers)
			{
				var speakerAccessPoint = Trading.GetPropertyValueAs<string>(speakerOffer, "linked_component", false);
				var connectedAudioSource = speakerOffer.GetAccessPoint();
				var unit = new garvito.ngp.Common.Lazy<SpeakerUnit>(() => _ipDevice.Unit.Value.Speakers.Find(Utils.SimpleAccessPoint2Id(speakerAccessPoint)));
				// Several offers may link to one speaker: the first creates the AudioNotifier and
				// each offer, including the first, adds its own access point as an audio source.
				// For example, two offers linked to one speaker give one notifier with two
				// sources.
				var notifier = newSpeakers.Lookup(speakerAccessPoint) as AudioNotifier;
				if (notifier == null)
				{
					notifier = new AudioNotifier(_ipDevice, _host, speakerAccessPoint, Trading.GetPropertyValueAs<string>(speakerOffer, "friendly_name", false), unit);
					newSpeakers.Add(notifier);
					Log.Debug("Found audio notifier {0}", notifier.Name);
				}
				notifier.AddAudioSource(connectedAudioSource);
				Log.Debug("Added player {0} to audio notifier {1}", speakerOffer.GetAccessPoint(), notifier.Name);
			}
			return newSpeakers;
		}

		private TypedServiceProvider<IIoDeviceChannel> discoverIoDeviceChannels()
		{
			TypedServiceProvider<IIoDeviceChannel> newIoDeviceChannels = new TypedServiceProvider<IIoDeviceChannel>();

			// Читаем три независимых списка устройств ввода/вывода, объединяем в один
			var relayComponents = sortComponentsByChannel(discoverRelays());
			var rayComponents = sortComponentsByChannel(discoverRays());
			// Keyed by the id derived from each offer's access point; ToDictionary throws if two
			// offers yield the same id.
			var ioDevices = _host.TradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("IoDeviceOffer"),
				string.Format("{0}/", _ipDevice.Name), "ioDevice")
				.ToDictionary(o => Utils.ComplexAccessPoint2Id(Trading.GetPropertyValueAs<string>(o, "access_point", false)), o => o);

			if (ioDevices.Count == 0)
				return newIoDeviceChannels; // у устройства нет конфигурации ввода/вывода

			// Only ids that also have an I/O device offer produce a channel; rays or relays
			// grouped under any other id are not attached anywhere.
			var ioChannelIds = rayComponents.Keys.Union(relayComponents.Keys).Union(ioDevices.Select(io => io.Key));

			foreach (var id in ioChannelIds)
			{
				Offer deviceChannelOffer;
				if (!ioDevices.TryGetValue(id, out deviceChannelOffer))
					continue;
				bool supportsJoystick = Trading.GetPropertyValueAs<bool>(deviceChannelOffer, "supportsJoystick", false);
				var channelAccessPoint = Trading.GetPropertyValueAs<string>(deviceChannelOffer, "access_point", false);
				var channelName = string.Empty;
				// The friendly name is read only for generic devices or joystick-capable channels;
				// otherwise the channel name stays empty.
				if (_ipDevice.IsGeneric || supportsJoystick)
					channelName = Trading.GetPropertyValueAs<string>(deviceChannelOffer, "friendly_name", false);
				// Resolved on first use; a missing unit is logged and null is returned to the
				// channel.
				var channelUnit = new garvito.ngp.Common.Lazy<IoDeviceUnit>(() =>
										{
											IoDeviceUnit unit = _ipDevice.Unit.Value.IoDevices.Find(id);
											if (unit == null)
												Log.Error("IO configuration of {0} is unavailable", _ipDevice.Name);
											return unit;
										});

				TypedServiceProvider<IRay> deviceChanelRays;
				// A channel without rays or relays gets an empty provider, so IoDeviceChannel
				// never receives null collections.
				if (!rayComponents.TryGetValue(id, out deviceChanelRays))
					deviceChanelRays = new TypedServiceProvider<IRay>();

				TypedServiceProvider<IRelay> deviceChanelRelays;
				if (!relayComponents.TryGetValue(id, out deviceChanelRelays))
					deviceChanelRelays = new TypedServiceProvider<IRelay>();

				newIoDeviceChannels.Add(new IoDeviceChannel(_ipDevice, channelAccessPoint, channelName,
					deviceChanelRays, deviceChanelRelays, channelUnit, supportsJoystick));
			}

			return newIoDeviceChannels;
		}


		/// <summary>
		/// Returns a flat list; grouping by channel happens in sortComponentsByChannel.
		/// </summary>
		private List<IRelay> discoverRelays()
		{
			List<IRelay> newRelays = new List<IRelay>();

			Offer[] offers = _host.TradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("RelayStateControl"), _ipDevice.Name + '/', "relay");
			foreach (Offer offer in offers)
			{
				// находим/создаем реле
				var accessPoint = Trading.GetPropertyValue(offer, "access_point", false) as string;
				var unit = new garvito.ngp.Common.Lazy<RelayUnit>(() =>
				{
					// Two-step lookup: first the I/O device id derived from the relay access
					// point, then the relay inside it by its own id; null when the device
					// configuration is missing.
					var ioDevice = _ipDevice.Unit.Value.IoDevices.Find(Utils.RelayAccessPoint2IODeviceId(accessPoint));
					if (ioDevice == null)
					{
						Log.Error("IO configuration of {0} is unavailable", _ipDevice.Name);
						return null;
					}
					return ioDevice.Relays.Find(Utils.ComplexAccessPoint2Id(accessPoint));
				});

				newRelays.Add(new Relay(_ipDevice, accessPoint, Trading.GetPropertyValue(offer, "friendly_name", false) as string, unit));
			}
			return newRelays;
		}


		private List<IRay> discoverRays()
		{
			List<IRay> newRays = new List<IRay>();

			Offer[] offers = _host.TradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("RayEventSupplier"), _ipDevice.Name + '/', "ray");
			foreach (Offer offer in offers)
			{
				// находим/создаем луч
				var accessPoint = Trading.GetPropertyValue(offer, "access_point", false) as string;
				// Same two-step lookup as for relays, using the ray-specific id conversion.
				var unit = new garvito.ngp.Common.Lazy<RayUnit>(() =>
				{
					var ioDevice = _ipDevice.Unit.Value.IoDevices.Find(Utils.RayAccessPoint2IODeviceId(accessPoint));
					if (ioDevice == null)
					{
						Log.Error("IO configuration of {0} is unavailable", _ipDevice.Name);
						return null;
					}
					return ioDevice.Rays.Find(Utils.ComplexAccessPoint2Id(accessPoint));
				});

				newRays.Add(new Ray(_ipDevice, accessPoint, Trading.GetPropertyValue(offer, "friendly_name", false) as string, unit));
			}
			return newRays;
		}

		private TypedServiceProvider<ITelemetry> discoverTelemetries()
		{
			TypedServiceProvider<ITelemetry> newTelemetries = new TypedServiceProvider<ITelemetry>();

			// читаем список телеметрий
			Offer[] offers = _host.TradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("TelemetryControl"), _ipDevice.Name + '/');

			foreach (Offer telemetryOffer in offers)
			{
				var telemetryAccessPoint = Trading.GetPropertyValue(telemetryOffer, "access_point", false) as string;
				// Ищем tourControl для текущей телеметрии
				var fieldValues = new Dictionary<string, string>();
				fieldValues["access_point"] = _ipDevice.Name;
				fieldValues["telemetryControl"] = telemetryAccessPoint;
				// The tour offer must match both the device name and this telemetry's access
				// point; only the first match is used below.
				Offer[] tourOffers = _host.TradingHelper.GetApplicationOffersByFieldsValue(ThOfferType.Make("PtzTourStateControl"), fieldValues);
				if (tourOffers.Length == 0)
					continue;	// у телеметрии нет tourControl'a

				var unit = new garvito.ngp.Common.Lazy<TelemetryUnit>(() =>
				{
					var u = _ipDevice.Unit.Value.Telemetries.Find(Utils.SimpleAccessPoint2Id(telemetryAccessPoint));
					if (u == null)
						Log.Error("Configuration of {0} telemetry is unavailable", telemetryAccessPoint);
					return u;
				});

				TelemetryChannel newTelemetry = new TelemetryChannel(_ipDevice, telemetryAccessPoint,
					Trading.GetPropertyValue(telemetryOffer, "friendly_name", false) as string, Trading.GetPropertyValue(tourOffers[0], "access_point", false) as string, unit);

				newTelemetries.Add(newTelemetry, telemetryAccessPoint);
			}

			return newTelemetries;
		}

		/// <summary>
		/// Receives the collection built by an earlier run, or null on the first run.
		/// </summary>
		private TypedServiceProvider<ITextEventSource> discoverTextEventSources(TypedServiceProvider<ITextEventSource> res)
		{
			if (res == null)
				res = new TypedServiceProvider<ITextEventSource>();

			// Primary text sources are offers whose federal application is this device and whose
			// origin equals their own access point.
			var offers = _host.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("TextSource"), (offer) =>
			{
				var accessPoint = Trading.GetPropertyValue(offer, "access_point", false).ToString();
				var origin = Trading.GetPropertyValue(offer, "origin", false) as string;
				return ObjectName.Parse(accessPoint).FederalApplicationName == _ipDevice.Name && accessPoint == origin;
			});

			foreach (var offer in offers)
			{
				var text_sources = new List<ITextSource>();

				// находим/создаем канал
				var origin = Trading.GetPropertyValue(offer, "origin", false) as string;
				// Collects the secondary offers that share this origin but have a different access
				// point; they are passed to the TextEventSource.
				var off = _host.TradingHelper.GetApplicationOffersByPredicate(ThOfferType.Make("TextSource"), (of) =>
				{
					var accessPoint = Trading.GetPropertyValue(of, "access_point", false).ToString();
					var o = Trading.GetPropertyValue(of, "origin", false) as string;
					return o == origin && o != accessPoint;
				});

				// A source already in res is kept as is and not rebuilt, so repeated updates
				// preserve existing instances; sources whose offers have disappeared are not
				// removed here.
				if (res.Any(s => s.Name == origin))
					continue;

				garvito.ngp.Common.Lazy<TextEventSourceUnit> unit = new garvito.ngp.Common.Lazy<TextEventSourceUnit>(() =>
				{
					return _ipDevice.Unit.Value.TextEventSources.Find(Utils.AccessPointToChannelId(origin));
				});
				var channel = new TextEventSource(_ipDevice, origin, Trading.GetPropertyValue(offer, "friendly_name", false) as string, off, unit);
				res.Add(channel, origin);
			}
			return res;
		}

		private TypedServiceProvider<IEmbeddedStorage> discoverEmbeddedStorages()
		{
			TypedServiceProvider<IEmbeddedStorage> embeddedStorages = new TypedServiceProvider<IEmbeddedStorage>();

			// Найдем подходящие офферы
			var offers = _host.TradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("MultimediaStorage"),
				string.Format("{0}/MultimediaStorage", _ipDevice.Name));

			// Добавим их в список IEmbeddedStorage (если не будет таковых, список будет пустым. Например, в GF нет встроенного хранилища)
			foreach (Offer offer in offers)
			{
				var accessPoint = Trading.GetPropertyValue(offer, "access_point", false) as string;
				var unit = new garvito.ngp.Common.Lazy<EmbeddedStorageUnit>(() => 
					_ipDevice.Unit.Value.EmbeddedStorages.Find(Utils.SimpleAccessPoint2Id(accessPoint)));
				embeddedStorages.Add(new EmbeddedStorage(_ipDevice, accessPoint, Trading.GetPropertyValue(offer, "friendly_name", false) as string, unit), accessPoint);
			}

			return embeddedStorages;
		}

		/// <summary>
		/// Takes the text after the last '/' and turns dots into colons, e.g. "dev/ACFA/1.2"
		/// becomes "1:2"; without a '/' the whole string is used.
		/// </summary>
		private string simpleIdForACFA(string accessPoint)
		{
			string tempString = accessPoint.Substring(accessPoint.LastIndexOf('/') + 1);
			tempString = tempString.Replace('.', ':');
			return tempString;
		}

		/// <summary>
		/// Offers without properties never compare equal; otherwise the result is true only when
		/// their access_point strings match.
		/// </summary>
		private bool compareOffers(Offer a, Offer b)
		{
			if (a.properties == null || b.properties == null)
				return false;
			return Trading.GetPropertyValue(a, "access_point", false) as string == Trading.GetPropertyValue(b, "access_point", false) as string;
		}

		/// <summary>
		/// Processes one level of the tree and recurses into children, reusing nodes already in the
		/// collection and deleting those whose offers are gone.
		/// </summary>
		private TypedServiceProvider<IDeviceNode> discoverDeviceNodes(IEnumerable<Offer> offersForCurrentLevel, Offer[] allDeviceNodeOffers, IUnitCollection<DeviceNodeUnit> nodeUnits, IDeviceNode parent, TypedServiceProvider<IDeviceNode> nodes)
		{
			List<string> usedAccessPoints = new List<string>();
			// The flag given to DeviceNode is true only for an ACFA node whose access point equals
			// that of the last offer in the full list.
			Offer widthestOffer = allDeviceNodeOffers.LastOrDefault(); // При различной вложенности, ИД элементов иерархии (HIE) строятся из конечных HIE {13:20, 13:21}. 
			                                                           // так как почти всегда поддерево большей глубины после парсинга больше, шырщий офер гарантированоо правильный
			foreach (var nodeOffer in offersForCurrentLevel)
			{
				var accessPoint = Trading.GetPropertyValue(nodeOffer, "access_point", false) as string;
				// ACFA nodes use an id taken from the tail of the access point; all others use the
				// standard conversion.
				bool isAcfa = accessPoint.Contains("ACFA");
				var id = isAcfa ? simpleIdForACFA(accessPoint) : Utils.SimpleAccessPoint2Id(accessPoint);

				// Such a node is not added to usedAccessPoints, so an existing node with that
				// access point is deleted by the prune below.
				if (isAcfa && nodeUnits.Find(id) == null) continue; // локальный VMDA acfa, удаленное устройство, 
				                                                    // выключится запроыс configurationUnit - так как боевой VMDA не знает про acfa наших коробок, несмотря на существование есть питона
				var unit = new garvito.ngp.Common.Lazy<DeviceNodeUnit>(() => nodeUnits.Find(id));
				// Reading Value forces the lookup at once; a non-ACFA node without a unit is
				// neither created nor descended into, yet still counts as used.
				if (unit.Value != null)
				{
					// Lookup by access point keeps the same node instance across updates, so only
					// new offers create nodes.
					IDeviceNode currentDeviceNode = nodes.Lookup(accessPoint);

					if (currentDeviceNode == null)
					{
						currentDeviceNode = new DeviceNode(_ipDevice, accessPoint, Trading.GetPropertyValue(nodeOffer, "friendly_name", false) as string, parent, unit, isAcfa && this.compareOffers(widthestOffer, nodeOffer));
						nodes.Add(currentDeviceNode, accessPoint);
					}

					// Children are the offers whose parent_access_point equals this node's access
					// point; the recursion uses the unit's child units and the node's own
					// collection.
					ICollection<Offer> childNodeOffers = allDeviceNodeOffers.Where(o => (Trading.GetPropertyValue(o, "parent_access_point", false) as string) == accessPoint).ToList();
					discoverDeviceNodes(childNodeOffers, allDeviceNodeOffers, unit.Value.ChildNodes, currentDeviceNode, currentDeviceNode.Nodes as TypedServiceProvider<IDeviceNode>);
				}
				usedAccessPoints.Add(accessPoint);
			}

			// After the level is walked, any node whose name was not seen among this level's
			// offers is deleted.
			nodes.Where(n => !usedAccessPoints.Contains(n.Name)).ForEach(nodes.Delete);
			return nodes;
		}

		private TypedServiceProvider<IDeviceNode> discoverDeviceNodes(TypedServiceProvider<IDeviceNode> nodes)
		{
			// Top-level offers are those with an empty or whitespace parent_access_point; the
			// existing collection is reused, or a new DeviceNodeServiceProvider is created on the
			// first run.
			Offer[] allDeviceNodeOffers = _host.TradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("DeviceNode"), _ipDevice.Name + '/', "deviceNode");
			IEnumerable<Offer> offersForCurrentLevel = allDeviceNodeOffers.Where(o => string.IsNullOrWhiteSpace(Trading.GetPropertyValue(o, "parent_access_point", false) as string)).ToList();

			return discoverDeviceNodes(offersForCurrentLevel, allDeviceNodeOffers, _ipDevice.Unit.Value.DeviceNodes, null, nodes ?? new DeviceNodeServiceProvider(_ipDevice, null));
		}


		/// <summary>
		/// Captures the digits before the colon in the first "digits:digits" pair, e.g. a name
		/// containing "12:4" gives "12".
		/// </summary>
		private static readonly Regex IO_CHANNEL_REGEX = new Regex(@"(\d+):\d+");

		/// <summary>
		/// Components whose names carry no channel index are dropped; each group is keyed by the
		/// component name.
		/// </summary>
		private static Dictionary<string, TypedServiceProvider<TComponent>> sortComponentsByChannel<TComponent>(List<TComponent> componentList)
			where TComponent: class, INamedComponent
		{
			var result = new Dictionary<string, TypedServiceProvider<TComponent>>();

			foreach (var component in componentList)
			{
				var channelIndex = getIoChannelIndex(component.Name);
				if (string.IsNullOrWhiteSpace(channelIndex))
					continue;

				TypedServiceProvider<TComponent> componentCollection = null;
				if (!result.TryGetValue(channelIndex, out componentCollection))
				{
					componentCollection = new TypedServiceProvider<TComponent>();
					result[channelIndex] = componentCollection;
				}
				componentCollection.Add(component, component.Name);
			}

			return result;
		}

		private static string getIoChannelIndex(string accessPoint)
		{
			var match = IO_CHANNEL_REGEX.Match(accessPoint);
			if (!match.Success)
				return string.Empty;
			return match.Groups[1].Value;
		}

		#region IDisposable

		/// <summary>
		/// Only collections that were already built are disposed, so disposal never starts a
		/// discovery.
		/// </summary>
		public void Dispose()
		{
			lock (_lockThis)
			{
				if (_disposed) return;
				// The first five disposals swallow exceptions so one failure does not stop the
				// rest.
				if (_videoChannels.IsAcquired)
				{
					try
					{
						_videoChannels.Value.Dispose();
					}
					catch
					{
					}
				}
				if (_microphones.IsAcquired)
				{
					try
					{
						_microphones.Value.Dispose();
					}
					catch
					{
					}
				}
				if (_speakers.IsAcquired)
				{
					try
					{
						_speakers.Value.Dispose();
					}
					catch
					{
					}
				}
				if (_ptzs.IsAcquired)
				{
					try
					{
						_ptzs.Value.Dispose();
					}
					catch
					{
					}
				}
				if (_ioDeviceChannels.IsAcquired)
				{
					try
					{
						_ioDeviceChannels.Value.Dispose();
					}
					catch
					{
					}
				}
				// These three are not guarded; an exception here propagates and leaves _disposed
				// false.
				if (_textEventSources.IsAcquired) _textEventSources.Value.Dispose();
				if (_embeddedStorages.IsAcquired) _embeddedStorages.Value.Dispose();
				if (_deviceNodes.IsAcquired) _deviceNodes.Value.Dispose();
				_disposed = true;
			}
		}

		#endregion

		private delegate void ProcessOfferDelegate(Offer offer);
	}
}
