/*
 * Tracks the devices reported by discovery and turns them into factory methods. updateInfo
 * compares the discovery's current device set with the previous snapshot. New devices that match a
 * unit-type model are grouped into one context per DeviceKey, and each unmatched device gets a
 * context of its own. Devices that have gone are removed, and FactoryMethodsChanged fires when
 * anything differed. StartForceSearch runs a search on a pool thread and then forces an update.
 * _deviceDictionaryLocker guards the device list and both context maps, which FactoryMethods
 * copies out.
 */
using System;
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using System.Threading;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using ConfiguratorInterface;
using Drarerex.Ngp.BusinessLayer.Configuration.Locale;
using garvito.ngp.Common;
using Drarerex.Ngp.BusinessLayer.Configuration;


namespace garvito.ngp.BusinessLayer.Impl
{
internal class DiscoveryProvider : IDiscoveryProvider<IIpDevice>
{
	/// <summary>
	/// Milliseconds returned by Timeout while _currentTimeOut is still zero.
	/// </summary>
	private const int _defaultTimeOut = 30000;

	private IpDeviceServiceProvider _ipDeviceServiceProvider;
	private List<IDeviceInfo> _deviceList;
	private int _currentTimeOut;
	private Drarerex.Ngp.BusinessLayer.DiscoveryImpl.Discovery _discovery;
	private garvito.ngp.Component.Trading _trading;
	private garvito.ngp.Application.IContainer _container;
	private object _deviceDictionaryLocker;
	/// <summary>
	/// Supported devices that share a DeviceKey share one context, which is dropped once its last
	/// device is removed.
	/// </summary>
	private Dictionary<DeviceKey, FactoryMethodContext> _deviceDictionary;
	/// <summary>
	/// Unsupported devices are keyed by the device info itself, so each gets a separate context.
	/// </summary>
	private IDictionary<IDeviceInfo, FactoryMethodContext> _unsupportedContexts = new Dictionary<IDeviceInfo, FactoryMethodContext>();
	private List<IDeviceInfo> _repoDevList;
	private long _enterCounter;
	private IAdminClientHelper _adminHelper;


	public DiscoveryProvider(IpDeviceServiceProvider provider, IAdminClientHelper adminHelper, Component.Trading trading)
	{
		_adminHelper = adminHelper;
		_container = _adminHelper.ConfigContainer;
		_trading = trading.ArgumentNotNull("trading");
		_discovery = new Drarerex.Ngp.BusinessLayer.DiscoveryImpl.Discovery(_adminHelper.ConfigContainer, trading);
		_deviceList = new List<IDeviceInfo>();
		_deviceDictionary = new Dictionary<DeviceKey, FactoryMethodContext>();
		_currentTimeOut = 0;
		_enterCounter = 0;

		_ipDeviceServiceProvider = provider;

		_deviceDictionaryLocker = new object();
	}

	private void updateInfo()
	{
		updateInfo(false);
	}


	#region private methods

	/// <summary>
	/// Built from the unit-type registry on first use and cached for the life of this instance, so
	/// later registry changes are not seen.
	/// </summary>
	IEnumerable<IDeviceInfo> allDeviceInfos
	{
		get
		{
			if(_repoDevList == null)
			{
				_repoDevList = new List<IDeviceInfo>();
				foreach(var unitType in ServiceManager.Instance.UnitTypeRegistry.DeviceTypes)
					foreach(var model in unitType.Models)
					{
						var info = new DeviceInfo(model.Vendor, model.Name, model.Firmware, unitType.Driver.Name, unitType.Driver.Version.ToString());
						_repoDevList.Add(info);
					}
			}
			return _repoDevList;
		}
	}

	/// <summary>
	/// A device counts as supported if at least one registry model satisfies it as a condition.
	/// </summary>
	private bool isSupported(IDeviceInfo condition)
	{
		foreach(var deviceInfo in allDeviceInfos)
		{
			if(DiscoveredDeviceFactoryParams.IsSatisfyCondition(deviceInfo, condition))
				return true;
		}
		
		return false;
	}
	private void updateInfo(bool force)
	{
		// Only the first caller among overlapping unforced calls does the update; callers that
		// find the counter above one just decrement and leave.
		long enterCounter = Interlocked.Increment(ref _enterCounter);

		if(force || enterCounter == 1)
		{
			//collecting device info
			IList<IDeviceInfo> infosTemp;
			IList<IDeviceInfo> defList;
			lock(_deviceDictionaryLocker)
			{
			infosTemp = new List<IDeviceInfo>(_discovery.Devices);
			defList = _deviceList;
			_deviceList = new List<IDeviceInfo>(infosTemp);


			// Devices present in both snapshots are removed from each list. For example, old {A,B}
			// and new {B,C} leave infosTemp={C} as added and defList={A} as gone.
			for(int i = 0; i < _deviceList.Count; i++)
			{
				if(defList.Contains(_deviceList[i]))
				{
					infosTemp.Remove(_deviceList[i]);
					defList.Remove(_deviceList[i]);
				}
			}

			lock(_deviceDictionaryLocker)
			{
				foreach(IDeviceInfo deviceInfo in infosTemp)
				{
					bool isSupportedDeviceInfo = isSupported(deviceInfo);
					LogBl.Info("[DiscoveryProvider]: Found new device - {0}, supported - {1}", deviceInfo, isSupportedDeviceInfo);

					if(isSupportedDeviceInfo)
					{
						DeviceKey key = new DeviceKey(deviceInfo);
						FactoryMethodContext dCon;
						if(!_deviceDictionary.TryGetValue(key, out dCon))
						{
							dCon = new FactoryMethodContext(_ipDeviceServiceProvider, _adminHelper);
							_deviceDictionary.Add(key, dCon);
						}

						dCon.AddDeviceInfo(deviceInfo);
					}
					else
					{
						// A device already held here is not added again, so repeated sightings
						// keep one context.
						if(!_unsupportedContexts.ContainsKey(deviceInfo))
						{
							var context = new FactoryMethodContext(_ipDeviceServiceProvider, _adminHelper);
							context.AddDeviceInfo(deviceInfo);
							_unsupportedContexts.Add(deviceInfo, context);
						}
					}
				}


				foreach(IDeviceInfo deviceInfo in defList)
				{
					DeviceKey key = new DeviceKey(deviceInfo);
					FactoryMethodContext dCon;
					if(_deviceDictionary.TryGetValue(key, out dCon))
					{
						dCon.RemoveDeviceInfo(deviceInfo);
						// An empty context is removed so FactoryMethods stops offering it.
						if(dCon.IsEmpty())
							_deviceDictionary.Remove(key);
					}

					if(_unsupportedContexts.ContainsKey(deviceInfo))
						_unsupportedContexts.Remove(deviceInfo);
				}
			}
			}
			// The event is raised outside the lock and only when the device set actually changed.
			if(defList.Count > 0 || infosTemp.Count > 0)
				onFactoryMethodsChanged();
		}

		Interlocked.Decrement(ref _enterCounter);
	}
	#endregion private methods

	#region events
	public event EventHandler FactoryMethodsChanged;
	private void onFactoryMethodsChanged()
	{
		// Copying the delegate first keeps the null check valid if a handler unsubscribes
		// concurrently.
		var listener = FactoryMethodsChanged;
		if(listener != null)
			listener(this, EventArgs.Empty);
	}

	public event EventHandler ForceSearchFinished;
	private void onForceSearchFinished()
	{
		var listener = ForceSearchFinished;
		if(listener != null)
			listener(this, EventArgs.Empty);
	}
	#endregion events

	#region IDiscoveryProvider<IIpDevice> Members

	public int Timeout
	{
		get
		{
			// Zero means unset, so assigning 0 restores the 30000 default.
			if(_currentTimeOut == 0)
				return _defaultTimeOut;
			else
				return _currentTimeOut;
		}
		set
		{
			if(Timeout != value)
			{
				_currentTimeOut = value;
			}
		}
	}
	public void StartForceSearch()
	{
		// The search runs off the caller's thread. Only an InvalidOperationException from Search
		// is caught, after which the forced update and ForceSearchFinished still run.
		ThreadPool.QueueUserWorkItem((state) =>
		{
			try
			{
				_discovery.Search();
			}
			catch(InvalidOperationException e)
			{
				LogBl.Error(e, "_discovery.Search() failed.");
			}
			updateInfo(true);
			onForceSearchFinished();
		});
	}

	public SearchProgress SearchProgress
	{
		get
		{
			return _discovery.SearchProgress;
		}
	}
	public IpDeviceServiceProvider IpDeviceServiceProvider
	{
		get
		{
			return _ipDeviceServiceProvider;
		}
	}
	public virtual IEnumerable<IConfigurableFactoryMethod<IIpDevice>> FactoryMethods
	{
		get
		{
			// Builds a new list under the lock, so callers enumerate a snapshot, with supported
			// contexts listed before unsupported ones.
			List<IConfigurableFactoryMethod<IIpDevice>> methods = new List<IConfigurableFactoryMethod<IIpDevice>>();
			lock(_deviceDictionaryLocker)
			{
				foreach(FactoryMethodContext con in _deviceDictionary.Values)
					methods.Add(con.FactoryMethod);

				foreach(FactoryMethodContext con in _unsupportedContexts.Values)
					methods.Add(con.FactoryMethod);
			}

			return methods;
		}
	}
	#endregion IDiscoveryProvider Members
}
}
