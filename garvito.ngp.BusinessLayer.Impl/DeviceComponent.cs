/*
 * Base for components that wrap a Lazy unit of type T and expose it to a host under an access
 * point name. That name is also the key for equipment state events on the host's multiplexer.
 * Subclasses opt in by calling subscribeStateEvent and handle the events by overriding
 * onEquipmentEvent. Settings are built from the wrapped unit plus any units a subclass chains in,
 * along with the read-only properties those units declare.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.CommonInterface;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using Log = garvito.ngp.Common.Logging.Log;
using CommonNotification;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal abstract class DeviceComponent<T> : IDeviceComponent where T : BaseUnit
    {
        public System.ComponentModel.ISite Site { get; set; }
        public event EventHandler Disposed;
        readonly garvito.ngp.Common.Lazy<T> _unit;
        readonly Host _host;
        readonly string _accessPoint;
        bool _isActivated;
        /// <summary>
        /// Assigned here only by subscribeStateEvent, which stores the subscription returned by the
        /// host's multiplexer.
        /// </summary>
        protected EventReceiver.Subscription _equipmentStateSubscr;

        public garvito.ngp.Common.Lazy<T> Unit { get { return _unit; } }
        protected Host HostImpl { get { return _host; } }

        protected DeviceComponent(Host host, string accessPoint, garvito.ngp.Common.Lazy<T> unit)
        {
            _host = host;
            _accessPoint = accessPoint;
            _unit = unit;                        
        }

        public event EventHandler DisplayNameChanged;
        protected void OnDisplayNameChanged()
        {
            // Copying the delegate to a local before the null check means a handler removed on
            // another thread between the check and the call cannot cause a null invocation.
            var handler = DisplayNameChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public IHost Host { get { return _host; } }
        public virtual string Name { get { return _accessPoint; } }
        public virtual bool IsActivated
        {
            get { return _isActivated; }
            protected set
            {
                // Repeated sets with the same value do nothing, so setting true twice logs once
                // and raises IsActivatedChanged once, with StateControlSwitch.On.
                if (_isActivated != value)
                {
                    _isActivated = value;
                    Log.Debug("IsActivatedChanged facility:{0} value: {1} this:{2}", _accessPoint, value,
                              GetHashCode());
                    IsActivatedChanged.Call(this,
                                            new StateChangeEventArgs(_isActivated
                                                    ? StateControlSwitch.On
                                                    : StateControlSwitch.Off));
                }
            }
        }
        public abstract string DisplayName { get; }
        public abstract string DisplayId { get; }
        public abstract bool Enabled { get; }
        public virtual event EventHandler IsActivatedChanged;

        private bool _isDisposed = false;
        private readonly object _lockDispose = new object();

        public void Dispose()
        {
            // The lock and flag make repeated or concurrent Dispose calls run OnDisposing only
            // once.
            lock (_lockDispose)
            {
                if (!_isDisposed)
                {
                    dispose();
                }
                _isDisposed = true;
            }
        }
        protected virtual void OnDisposing() { }
        void dispose()
        {
            OnDisposing();
        }

        /// <summary>
        /// Override to append more units to the list; the default returns it unchanged, so settings
        /// cover only the component's own unit.
        /// </summary>
        protected virtual List<IUnit> CollectComponentUnits(List<IUnit> listToChain)
        {
            return listToChain;
        }

        protected virtual void Reload()
        {
            // Only a unit that has already been acquired is reloaded.
            if (Unit.IsAcquired)
                Unit.Value.Load();
        }

        public ISettings GetSettings()
        {
            var result = CollectComponentUnits(new List<IUnit> { Unit.Value });

            List<string> readOnlyProperties = new List<string>();

            // Only BaseUnit entries contribute read-only property names, concatenated in list
            // order without removing duplicates; other IUnit entries still go into Settings.
            foreach(var item in result.OfType<BaseUnit>())
            {
                readOnlyProperties.AddRange(item.GetReadOnlyPropertiesDeclaredInRepository());
            }

            return new Settings(result.ToArray(), readOnlyProperties);
        }

        protected virtual void onEquipmentEvent(object sender, EquipmentStateControlChangeEventArgs e)
        {
            // do nothing here
        }

        protected void subscribeStateEvent()
        {
            // The key is Name, which defaults to the access point but can be overridden.
            _equipmentStateSubscr = HostImpl.MultiplexerEvents.Subscribe<EquipmentStateControlChangeEventArgs>(Name, onEquipmentEvent);
        }
    }
}
