/*
 * Abstract base for device components that track equipment on/off events, keep display names in
 * step with a configuration unit, and store per-role permissions. The constructor hooks unit
 * acquisition, which pushes the names into the unit, and the service component's
 * ConfigurationChanged, which calls Reload; OnDisposing undoes these hooks. onEquipmentEvent
 * records the last event type, raising EquipmentEvent when it changes, and maps loss and restore
 * events to IsActivated. The permission setters update the unit, then either patch the pending
 * local change set of the active transaction or save the unit directly, and set a flag that makes
 * the next Reload return at once.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer.Configuration.EventArgument;
using garvito.ngp.Common;
using ConfiguratorInterface;
using garvito.ru.InfraServer._New;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl
{
	/// <summary> 
	/// Представляет класс для реализации функций слежения за событиями оборудований вкл/выкл. 
	/// </summary> 
	internal abstract class EquipmentEventComponent<T> : DeviceComponent<T>, IEquipmentEventComponent, IPermissionsHolder
		where T: BaseUnit
	{
        /// <summary>
        /// Guards _friendlyName and _friendlyNameShort, which the name properties fill lazily and
        /// unitPropertyChanged overwrites.
        /// </summary>
        private readonly object _friendlyNameLock = new object();
        private String _friendlyName;
        /// <summary>
        /// Set after permissions are written; the next Reload clears it and skips reloading that
        /// one time.
        /// </summary>
        private bool _rolePermissionsSet;
		private String _channelId;
        private String _friendlyNameShort;
		private readonly IServiceComponent _serviceComponent;
		/// <summary>
		/// Serializes onEquipmentEvent, so the last event type and IsActivated are updated
		/// together.
		/// </summary>
		private object _lock = new object();
        private EEquipmentEventType _typeLastEquipmentEvent;

        public EquipmentEventComponent(IServiceComponent serviceComponent, String accessPoint, String channelId, String friendlyNameLong, Common.Lazy<T> unit)
			: base(serviceComponent.Host as Host, accessPoint, unit)
		{
			// A null name or one containing the "$access_point" template leaves _friendlyName
			// null, so DisplayName takes the unit's name on first read.
			if (friendlyNameLong != null)
			{
				if (friendlyNameLong.Contains("$access_point"))
				{
					_friendlyName = null;
				}
				else
				{
					_friendlyName = friendlyNameLong;
				}
			}
			_channelId = channelId;
			_serviceComponent = serviceComponent;

            // Subscribing before checking IsAcquired covers both a unit acquired later and one
            // that is already acquired.
            Unit.Acquired += unitAcquired;
            if (Unit.IsAcquired) unitAcquired();

            _serviceComponent.ConfigurationChanged += serviceComponentConfigurationChanged;
            subscribeStateEvent();
        }



        #region IPermissionsHolder
        public Tuple<Guid[], String[]> GetRolePermissions(Guid roleId)
        {
            // Throws rather than returning empty permissions when the unit cannot be obtained.
            if (Unit.Value == null) throw new ApplicationException(String.Format("Can't obtain unit {0}", Name));

            return Unit.Value.Permissions.GetForRole(roleId);
        }
        public void SetRolePermissions(Guid roleId, Guid[] permissionsList, String[] restrictions)
        {
            if (Unit.Value == null) throw new ApplicationException(String.Format("Can't obtain unit {0}", Name));

            // Nothing is marked dirty, written or flagged when SetForRole returns false.
            if (Unit.Value.Permissions.SetForRole(roleId, permissionsList, restrictions))
            {
                Unit.Value.SetDirty();
                SConfigPacket packet;
                // When the active transaction already holds a local change set for this service
                // component, the new permissions go into that packet; otherwise the unit is saved
                // at once.
                if (HostImpl.AdminHelper.Transaction.TryGetLocalChangeSet(Host.Name, ObjectName.Parse(ServiceComponent.Name).ToCosName(), out packet))
                {
                    GuardBl.LogAndAssert((packet.Mask & CONF_META.ConstVal) == CONF_META.ConstVal, "Packet {0} should contain CONF_META flag", ServiceComponent.Name);
                    //обновление пакета
                    var list = packet.Meta.AccessControlList.Where(p => p.facility != this.Name).ToList();
                    list.AddRange(Unit.Value.Permissions.Dump());
                    packet.Meta.AccessControlList = list.ToArray();

                    SChangeSet newChangeSet = new SChangeSet(new SConfigPacket[] { }, new SConfigPacket[] { packet }, new SConfigPacket[] { });
                    //запись изменений в транзакцию
                    if (!HostImpl.AdminHelper.Transaction.TryAddLocalChangeSet(Host.Name, newChangeSet))
                    {
                        // Failing to add the change set throws after the unit has already been
                        // changed and marked dirty.
                        throw new ApplicationException("Transaction should be active");
                    }
                }
                else
                {
                    Unit.Value.Save();
                }
                
                _rolePermissionsSet = true;
            }
        }
        public void SetRolesPermissions(IEnumerable<GlobalRolePermissions> permissions)
        {
            // Every entry is checked before any is applied, so one inconsistent entry rejects the
            // whole call. Example: 3 operation ids with 2 restrictions throws and changes nothing.
            if (permissions.Any(p => p.OperationsId.Count() != p.Restrictions.Count()) || Unit.Value == null)
            {
                throw new ApplicationException("Can't set roles permissions, inconsistent data!");
            }
            bool saveRequired = false;
            foreach (var p in permissions)
            {
                // All roles are applied first, so the packet or save below runs at most once for
                // the batch.
                if (Unit.Value.Permissions.SetForRole(p.RoleId, p.OperationsId, p.Restrictions)) saveRequired = true;
            }
            if (saveRequired)
            {
                Unit.Value.SetDirty();
                SConfigPacket packet;
                if (HostImpl.AdminHelper.Transaction.TryGetLocalChangeSet(Host.Name, ObjectName.Parse(ServiceComponent.Name).ToCosName(), out packet))
                {
                    GuardBl.LogAndAssert((packet.Mask & CONF_META.ConstVal) == CONF_META.ConstVal, "Packet {0} should contain CONF_META flag", ServiceComponent.Name);
                    //обновление пакета
                    var list = packet.Meta.AccessControlList.Where(p => p.facility != this.Name).ToList();
                    list.AddRange(Unit.Value.Permissions.Dump());
                    packet.Meta.AccessControlList = list.ToArray();

                    SChangeSet newChangeSet = new SChangeSet(new SConfigPacket[] { }, new SConfigPacket[] { packet }, new SConfigPacket[] { });
                    //запись изменений в транзакцию
                    if (!HostImpl.AdminHelper.Transaction.TryAddLocalChangeSet(Host.Name, newChangeSet))
                    {
                        throw new ApplicationException("Transaction should be active");
                    }
                }
                else
                {
                    Unit.Value.Save();
                }
                _rolePermissionsSet = true;
            }
        }
        #endregion


        protected override void Reload()
		{
            // One Reload after a permission write is skipped, and the flag is reset so later
            // reloads run normally.
            if (_rolePermissionsSet)
            {
                _rolePermissionsSet = false;
                return;
            }

			base.Reload();
		}

        private void unitAcquired()
        {
            // The names are written between BeginInit and FinishInit. PropertyChanged is hooked
            // only after FinishInit, so these writes never call unitPropertyChanged.
            Unit.Value.BeginInit();

            Unit.Value.DisplayName = DisplayName;
            Unit.Value.DisplayNameShort = DisplayId;

            Unit.Value.FinishInit();
            Unit.Value.PropertyChanged += unitPropertyChanged;
        }

		private void unitAcquired(object sender, EventArgs e)
        {
            unitAcquired();
        }

		private void unitPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A change to either name refreshes both cached names under the lock;
			// OnDisplayNameChanged is raised after the lock is released.
			if ("DisplayName" == e.PropertyName || "DisplayNameShort" == e.PropertyName)
            {
                lock (_friendlyNameLock)
                {
                    _friendlyName = Unit.Value.DisplayName;
                    _friendlyNameShort = Unit.Value.DisplayNameShort;                    
                }                
				OnDisplayNameChanged();
			}
		}

		private void serviceComponentConfigurationChanged(object sender, EventArgs e)
		{
			Reload(); 
		}

		#region IFriendlyNamedComponent members
		/// <summary>
		/// Полное мнемоническое имя компонента. 
		/// </summary>
		public override String DisplayName
		{
			get
			{
                lock (_friendlyNameLock)
                {
                    // A null unit name leaves the field null, so the next read asks the unit
                    // again.
                    return _friendlyName ?? (_friendlyName = Unit.Value.DisplayName);
                }                
			}
		}
        /// <summary>
        /// Краткое мнемоническое имя компонента.
        /// </summary>
        public override String DisplayId
		{
			get
			{
				lock (_friendlyNameLock)
				{
                    // A null or empty short name is rebuilt from the service's DisplayId and the
                    // channel id. Example: DisplayId "10" and channel "2" give "10.2".
                    if (String.IsNullOrEmpty(_friendlyNameShort))
                    {
                        _friendlyNameShort = String.Format("{0}.{1}", _serviceComponent.DisplayId, _channelId);
                    }
					return _friendlyNameShort;
				}
			}
		}
		#endregion

		public IServiceComponent ServiceComponent
		{
			get
			{
				return _serviceComponent;
			}
		}
        
        /// <summary>
        /// Содержит последнее событие EEquipmentEventType
        /// </summary>
        public EEquipmentEventType TypeLastEquipmentEvent
        {
            get
            {
                return _typeLastEquipmentEvent;
            }
            private set
            {
                // The event is raised only when the type changes, so a repeated event of the same
                // type is silent. It is raised while onEquipmentEvent holds _lock.
                if (_typeLastEquipmentEvent != value)
                {
                    _typeLastEquipmentEvent = value;
                    Log.Debug("EquipmentEvent: {0} ({1})", value.ToString(), Name);
                    EventCallHelper.Call(EquipmentEvent, this, new EquipmentEventArgs(value));
                }
            }

        }

        #region IEquipmentEventComponent members
        /// <summary>
        /// Вызывает события изменения активности оборудования.
        /// </summary>
        /// <param name="sender"> Объект, вызвавший событие.</param>
        /// <param name="e"> Параметры события.</param>
        protected override void onEquipmentEvent(object sender, EquipmentStateControlChangeEventArgs e)
        {
            lock (_lock)
            {
                TypeLastEquipmentEvent = e.Type;

                // Events other than these loss and restore types update only
                // TypeLastEquipmentEvent and leave IsActivated unchanged.
                if (e.Type == EEquipmentEventType.ET_EMBINT ||       // "Внутреннее хранилище выключено"
                     e.Type == EEquipmentEventType.ET_CAM_LOST ||    // "Камера недоступна"
                     e.Type == EEquipmentEventType.ET_NET_LOST ||    // "Отказ сетевого адаптера"
                     e.Type == EEquipmentEventType.ET_RS_LOST)       // "Отказ интерфейса RS-232/RS-485"
                {
                    IsActivated = false;
                } 
                else if (e.Type == EEquipmentEventType.ET_CAM_RET || // "Восстановлена работоспособность камеры"
                          e.Type == EEquipmentEventType.ET_EMBINT_RESTORED) // "Восстановлена работоспособность внутреннего хранилища"
                {
                    IsActivated = true;
                }                
            }
        }
        #endregion

        #region IEquipmentEvent members
        /// <summary> Событие об изменении состояния составляющей оборудования. </summary>
        public event EventHandler<EquipmentEventArgs> EquipmentEvent = null;
        #endregion
		#region Disposable implementation
		protected override void OnDisposing()
		{
            // The unit is unhooked and disposed only if it was acquired, and the base is disposed
            // last.
            Unit.Acquired -= unitAcquired;
            if (Unit.IsAcquired)
            {
                Unit.Value.PropertyChanged -= unitPropertyChanged;
                Unit.Value.Dispose();
            }

            _serviceComponent.ConfigurationChanged -= serviceComponentConfigurationChanged;

            _equipmentStateSubscr.Dispose();
			
			base.OnDisposing();
		}
		#endregion

        public override bool Enabled
        {
            // Reads the unit directly, unlike the cached display names.
            get { return Unit.Value.Enabled; }
        }
    }
}
