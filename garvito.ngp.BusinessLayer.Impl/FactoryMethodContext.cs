/*
 * Keeps a lock-guarded set of device descriptions and lazily builds one configurable factory
 * method from them. Adds and removes that really change the set mark it dirty. The FactoryMethod
 * getter rebuilds only while dirty: it yields null for an empty set, and otherwise returns the
 * same cached instance on repeated reads until the set changes again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class FactoryMethodContext
    {
        private List<IDeviceInfo> _deviceInfoEnum = new List<IDeviceInfo>();
        private IpDeviceConfigurableFactoryMethod _factoryMethod;
        private IpDeviceServiceProvider _ipDeviceServiceProvider;
        /// <summary>
        /// Starts true so that the first FactoryMethod read builds a value. Any add or remove that
        /// changes the list sets it, and a rebuild clears it.
        /// </summary>
        private bool _changed = true;

        public FactoryMethodContext(IpDeviceServiceProvider provider)
        {
            _ipDeviceServiceProvider = provider;
        }

        public void AddDeviceInfo(IDeviceInfo devInfo)
        {
            lock (_deviceInfoEnum)
            {
                // A duplicate, found by Contains using Equals, is ignored and leaves the cached
                // factory method valid.
                if (_deviceInfoEnum.Contains(devInfo) == false)
                {
                    _deviceInfoEnum.Add(devInfo);
                    _changed = true;
                }
            }
        }

        public void RemoveDeviceInfo(IDeviceInfo devInfo)
        {
            lock (_deviceInfoEnum)
            {
                // Removing an entry that isn't present changes nothing, so it doesn't force a
                // rebuild.
                if (_deviceInfoEnum.Contains(devInfo))
                {
                    _deviceInfoEnum.Remove(devInfo);
                    _changed = true;
                }
            }
        }

        public bool IsEmpty()
        {
            lock (_deviceInfoEnum)
            {
                return (_deviceInfoEnum.Count == 0);
            }
        }

        public IpDeviceConfigurableFactoryMethod FactoryMethod
        {
            get
            {
                lock (_deviceInfoEnum)
                {
                    if (_changed)
                    {
                        // IsEmpty takes the same list lock again; Monitor locks are reentrant, so
                        // this nested call doesn't block.
                        if (IsEmpty())
                        {
                            _factoryMethod = null;
                        }
                        else
                        {
                            // ToArray hands the parameters a new array, so later adds or removes
                            // don't change the array passed here.
                            DiscoveredDeviceFactoryParams p = new DiscoveredDeviceFactoryParams(_deviceInfoEnum.ToArray());

                            _factoryMethod = new IpDeviceConfigurableFactoryMethod(_ipDeviceServiceProvider, p);
                        }

                        _changed = false;
                    }

                    return _factoryMethod;
                }
            }
        }
    }
}
