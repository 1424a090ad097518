/*
 * Presents one IP device's equipment as an IEquipmentHolder. Video, PTZ, text event, storage and
 * device node providers pass straight through from the raw holder. Microphones, speakers, IO
 * channels, rays and relays are built lazily and filtered by trading "Association" offers whose
 * access point names this device. The first discovery under the lock queries those offers once and
 * caches whether any exist, together with their combined object ids, for all five providers.
 * Invalidate clears that cache and resets the lazy providers, so the next discovery queries the
 * offers again.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.BusinessLayer;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;

namespace garvito.ngp.BusinessLayer.Impl
{
	class EquipmentHolderDevice : IEquipmentHolder
	{
		public System.ComponentModel.ISite Site { get; set; }
		public event EventHandler Disposed;
		public void Dispose() { if (Disposed != null) Disposed(this, EventArgs.Empty); }
		readonly string _deviceName;
		readonly LazyEquipmentHolder _equipmentHolderRaw;
		readonly Host _node;
		/// <summary>
		/// Assigned in the constructor with LazySoftReset instances, so a provider acquired again
		/// is merged into the instance already held rather than replacing it.
		/// </summary>
		readonly garvito.ngp.Common.Lazy<TypedServiceProvider<IMicrophone>> _microphones = null;
		readonly garvito.ngp.Common.Lazy<TypedServiceProvider<ISpeaker>> _speakers = null;
		readonly garvito.ngp.Common.Lazy<TypedServiceProvider<IIoDeviceChannel>> _ioDevices = null;
		readonly garvito.ngp.Common.Lazy<TypedServiceProvider<IRay>> _rays = null;
		readonly garvito.ngp.Common.Lazy<TypedServiceProvider<IRelay>> _relays = null;
		/// <summary>
		/// Null until the first discovery after construction or Invalidate; true means at least one
		/// matching offer was found and _objectIds holds the ids of all matching offers.
		/// </summary>
		bool? _associationOfferExists;
		List<string> _objectIds;
		/// <summary>
		/// Guards the association cache, which is shared by all five lazy discoveries.
		/// </summary>
		readonly object _lock = new object();

		public EquipmentHolderDevice(LazyEquipmentHolder equipmentHolder, string ipDeviceName, Host node)
		{
			_equipmentHolderRaw = equipmentHolder;
			_deviceName = ipDeviceName;
			_node = node;

			_microphones = new LazySoftReset<TypedServiceProvider<IMicrophone>, IMicrophone>(() => discoverComponents<IMicrophone>());
			_speakers = new LazySoftReset<TypedServiceProvider<ISpeaker>, ISpeaker>(() => discoverComponents<ISpeaker>());
			_ioDevices = new LazySoftReset<TypedServiceProvider<IIoDeviceChannel>, IIoDeviceChannel>(() => discoverComponents<IIoDeviceChannel>());
			_rays = new LazySoftReset<TypedServiceProvider<IRay>, IRay>(() => discoverComponents<IRay>());
			_relays = new LazySoftReset<TypedServiceProvider<IRelay>, IRelay>(() => discoverComponents<IRelay>());
		}

		/// <summary>
		/// Builds a new provider of T for this device. IO channels are filtered clones of the raw
		/// ones. Every other kind is resolved only from the cached association ids, so it comes
		/// back empty when no association offer exists.
		/// </summary>
		private TypedServiceProvider<T> discoverComponents<T>() where T : class, INamedComponent
		{
			var result = new TypedServiceProvider<T>();

			lock (_lock)
			{
				// The offers are queried once per cache lifetime, and every provider kind reuses
				// the result.
				if (!_associationOfferExists.HasValue )
				{
					_associationOfferExists = getAssociatedObjectIds(out _objectIds);
				}

				if (typeof(T) == typeof(IIoDeviceChannel))
				{
					foreach (T e in _equipmentHolderRaw.GetProvider<T>())
					{
						var nativeItem = e as IoDeviceChannel;

						// A raw channel is kept when there is no association list, when its name
						// is listed, or when the device is not an IP server; for example, with ids
						// {a} on an IP server, channel b is dropped.
						if (_objectIds == null 
							|| _objectIds.Contains(e.Name) 
							|| !((_node.IpDevices.Lookup(_deviceName)) as IpDevice).IsIpServer )													
						{
							var clone = nativeItem.Clone() as IoDeviceChannel;

							// When an offer exists, the clone receives only those rays and relays
							// whose names appear in the association list.
							if (_associationOfferExists.Value)
							{
								foreach (IRay ray in nativeItem.Rays)
								{
									if (_objectIds.Contains(ray.Name))
									{
										clone.AddRay(ray);
									}
								}

								foreach (IRelay relay in nativeItem.Relays)
								{
									if (_objectIds.Contains(relay.Name))
									{
										clone.AddRelay(relay);
									}
								}

								result.Add(clone);
							}
							else if (clone.IsJoystickSupported)
							{
								result.Add(clone);
							}
						}
					}

					return result;
				}

				if (_associationOfferExists.HasValue && _objectIds != null)
				{
					_objectIds.ForEach(objectId =>
					{
						if (objectId == null)
						{
							return;
						}

						var objectName = ObjectName.Parse(objectId);

						// Stripping the access point leaves the owning device name, which selects
						// between this device's raw holder and another IP device's EquipmentRaw.
						string deviceName = objectName.ReplaceAccessPoint(string.Empty).ToString();

						// No lookup is done for this device's own name, so a null ipDevice counts
						// as a failure only for a foreign name.
						IpDevice ipDevice = (deviceName == _deviceName) ? null : (_node.IpDevices.Lookup(deviceName)) as IpDevice;

						if (deviceName != _deviceName && ipDevice == null)
						{
							Log.Debug("Can't find ip device for channel name: {0}", objectId);
							return;
						}

						IEquipmentHolder equipmentHolder = (deviceName == _deviceName) ? _equipmentHolderRaw : ipDevice.EquipmentRaw;

						T component = equipmentHolder.GetProvider<T>().Lookup(objectId);

						IoDeviceChannel parentIoDevice = null;

						//it is ray or relay
						if (component == null)
						{
							// Rays and relays live under IO channels, so a miss in the direct
							// provider falls back to scanning each channel and remembers the
							// channel that owns the match.
							if (typeof(T) == typeof(IRay) || typeof(T) == typeof(IRelay))
							{
								foreach (IIoDeviceChannel ioDevice in equipmentHolder.IoDeviceChannels)
								{
									// The cast goes through object because the generic T cannot be
									// converted directly from IRay or IRelay.
									component = (typeof(T) == typeof(IRay)) ? (T)(object)ioDevice.Rays.Lookup(objectId) : (T)(object)ioDevice.Relays.Lookup(objectId);

									if (component != null)
									{
										parentIoDevice = (IoDeviceChannel)ioDevice;
										break;
									}
								}
							}
						}

						// A ray or relay found under one of this device's channels is left out
						// when that channel's unit has RelatedChannel -1. Ones from other devices,
						// or ones found directly in the provider, are kept.
						if ((deviceName == _deviceName) && component != null && parentIoDevice != null && parentIoDevice.Unit.Value.RelatedChannel == -1)
						{
							return;
						}

						if (component != null)
						{
							result.Add(component);
						}
						else
						{
							Log.Debug("Can't find native channel for channel name: {0}", objectId);
						}
					});
				}
			}

			return result;
		}

		/// <summary>
		/// Concatenates the object_ids of every Association offer whose parsed access_point equals
		/// the device name; for example, matching offers with ids [a] and [b, c] give [a, b, c].
		/// When no offer matches, it returns false and leaves the list null.
		/// </summary>
		private bool getAssociatedObjectIds(out List<string> objectIds)
		{
			objectIds = null;

			var offers = _node.TradingHelper.GetApplicationOffersByPredicate(ConfiguratorInterface.ThOfferType.Make("Association"), delegate (omg.org.CosTrading.Offer offer)
			{
				var objectName = ObjectName.Parse(Trading.GetPropertyValue(offer, "access_point", false).ToString());

				return (objectName.ToString() == _deviceName);
			});

			if (offers.Length > 0)
			{
				objectIds = new List<string>();

				foreach (var offer in offers)
				{
					objectIds.AddRange(Trading.GetPropertyValueAs<string[]>(offer, "object_ids", false));
				}

				return true;
			}

			return false;
		}

		#region IEquipmentHolder implementation

		/// <summary>
		/// not thread-safe
		/// </summary>
		public void Invalidate()
		{
			// Only the flag is cleared under the lock, so the next discovery queries the offers
			// again and overwrites _objectIds.
			lock (_lock)
			{
				_associationOfferExists = null;
			}

			// The resets come after the cache is cleared, so any provider acquired again is built
			// from fresh offers.
			_microphones.Reset();
			_speakers.Reset();
			_ioDevices.Reset();
			_rays.Reset();
			_relays.Reset();

			_equipmentHolderRaw.Invalidate();
		}

		/// <summary>
		/// Get provider depends on given type.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public ITypedServiceProvider<T> GetProvider<T>() where T : IComponent
		{
			// Yields null for any component kind that GetService does not map.
			return GetService(typeof(ITypedServiceProvider<T>)) as ITypedServiceProvider<T>;
		}

		/// <summary>
		/// Implementation of IServiceProvider interface.
		/// </summary>
		/// <param name="serviceType"></param>
		/// <returns></returns>
		public object GetService(Type serviceType)
		{
			// Requires an exact match on the provider interface type; any other type falls through
			// to null.
			if (serviceType == typeof(ITypedServiceProvider<IGrabberChannel>))
			{
				return VideoChannels;
			}

			if (serviceType == typeof(ITypedServiceProvider<IMicrophone>))
			{
				return Microphones;
			}

			if (serviceType == typeof(ITypedServiceProvider<ISpeaker>))
			{
				return Speakers;
			}

			if (serviceType == typeof(ITypedServiceProvider<ITelemetry>))
			{
				return PTZs;
			}

			if (serviceType == typeof(ITypedServiceProvider<IIoDeviceChannel>))
			{
				return IoDeviceChannels;
			}

			if (serviceType == typeof(ITypedServiceProvider<ITextEventSource>))
			{
				return TextEventSources;
			}

			if (serviceType == typeof(ITypedServiceProvider<IEmbeddedStorage>))
			{
				return EmbeddedStorages;
			}

			if (serviceType == typeof(ITypedServiceProvider<IRay>))
			{
				return Rays;
			}

			if (serviceType == typeof(ITypedServiceProvider<IRelay>))
			{
				return Relays;
			}

			if (serviceType == typeof(ITypedServiceProvider<IDeviceNode>))
			{
				return DeviceNodes;
			}

			return null;
		}

		/// <summary>
		/// Gets grabber(video) channels service
		/// </summary>
		public ITypedServiceProvider<IGrabberChannel> VideoChannels
		{
			get
			{
				return _equipmentHolderRaw.VideoChannels;
			}
		}

		/// <summary>
		/// Gets microphone service
		/// </summary>
		public ITypedServiceProvider<IMicrophone> Microphones
		{
			get
			{
				return _microphones.Value;
			}
		}

		/// <summary>
		/// Gets audio output channels service
		/// </summary>
		public ITypedServiceProvider<ISpeaker> Speakers
		{
			get
			{
				return _speakers.Value;
			}
		}

		/// <summary>
		/// Gets telemetry(ptz) service
		/// </summary>
		public ITypedServiceProvider<ITelemetry> PTZs
		{
			get
			{
				return _equipmentHolderRaw.PTZs;
			}
		}

		/// <summary>
		/// Gets io device service
		/// </summary>
		public ITypedServiceProvider<IIoDeviceChannel> IoDeviceChannels
		{
			get
			{
				return _ioDevices.Value;
			}
		}

		/// <summary>
		/// Gets event source service.
		/// </summary>
		public ITypedServiceProvider<ITextEventSource> TextEventSources
		{
			get
			{
				return _equipmentHolderRaw.TextEventSources;
			}
		}

		/// <summary>
		/// Gets embedded storage service.
		/// </summary>
		public ITypedServiceProvider<IEmbeddedStorage> EmbeddedStorages
		{
			get
			{
				return _equipmentHolderRaw.EmbeddedStorages;
			}
		}

		/// <summary>
		/// Gets ray service.
		/// </summary>
		public ITypedServiceProvider<IRay> Rays
		{
			get
			{
				return _rays.Value;
			}
		}

		/// <summary>
		/// Gets relay service.
		/// </summary>
		public ITypedServiceProvider<IRelay> Relays
		{
			get
			{
				return _relays.Value;
			}
		}

		/// <summary>
		/// Gets device node service.
		/// </summary>
		public ITypedServiceProvider<IDeviceNode> DeviceNodes
		{
			get
			{
				return _equipmentHolderRaw.DeviceNodes;
			}
		}

		#endregion
	}
}
