/*
 * Base for components backed by a configured service: it subscribes to the service's status by
 * name and turns status updates into activation changes, configuration reloads, or disposal on
 * removal. Display names and license restrictions are cached and rebuilt after a configuration
 * change, while configuration metadata is read from the config repository on each access. Two
 * locks split the work: _lock covers status handling and the license cache, and _friendlyNameLock
 * covers the display name fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;

using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using ConfiguratorInterface;
using EStartupType = garvito.ru.InfraServer._New.EStartupType;
using ConfigRepository = garvito.ru.InfraServer._New.ConfigRepository;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal abstract class ServiceComponent<T> : DeviceComponent<T>, IServiceComponent
        where T : NgpApplicationUnit
    {
        private readonly object _friendlyNameLock = new object();
        private readonly object _lock = new object();
        private string _friendlyName;
        private List<IRestriction> _restrictions;
        private string _friendlyNameShort;

        protected ServiceComponent(Host host, string accessPoint, garvito.ngp.Common.Lazy<T> unit) : base(host, accessPoint, unit)
        {
            init(host);
        }

        /// <summary>
        /// The supplied long friendly name is parsed up front instead of waiting for the first
        /// DisplayName read.
        /// </summary>
        protected ServiceComponent(Host host, string accessPoint, string friendlyNameFull, garvito.ngp.Common.Lazy<T> unit) : base(host, accessPoint, unit)
        {
            parseDisplayName(friendlyNameFull);
            init(host);
        }

        public virtual IEnumerable<IRestriction> LicensedFeatures
        {
            get
            {
                lock (_lock)
                {
                    // Built once and cached until a configuration change clears it; if reading
                    // metadata throws, the error is logged, whatever was parsed so far is kept,
                    // and the subclass hook still runs.
                    if (_restrictions == null)
                    {
                        var res = new List<IRestriction>();
                        try
                        {
                            var licensedFeatures = metaConfig.LicensedFeatures.ToList();
                            foreach (var licenseFeature in licensedFeatures)
                            {
                                res.Add(new Restriction(License.ParseLicensedFeatureType(licenseFeature.Name), licenseFeature.Count, License.ParseLicensedFeatureVendor(licenseFeature.Name)));
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Error(e, "Exception during LicensedFeatures");
                        }
                        CustomizeLicensedFeatures(res);
                        _restrictions = res;
                    }
                    return _restrictions;
                }
            }
        }

        /// <summary>
        /// Hook for subclasses to add or change restrictions before the list is cached.
        /// </summary>
        protected virtual void CustomizeLicensedFeatures(List<IRestriction> licenseFeatures)
        {
        }

        public event EventHandler ConfigurationChanged;

        protected abstract void OnConfigurationRemoved();

        protected virtual void OnConfigurationChanged()
        {
        }

        private void onConfigurationChanged()
        {
            // Clearing the cache first makes later reads rebuild restrictions from the new
            // configuration; this runs under _lock when called from onStateChanged.
            _restrictions = null;
            Reload();
            OnConfigurationChanged();
            // Copying the delegate to a local before the null check avoids a race with handlers
            // unsubscribing.
            var e = ConfigurationChanged;
            e?.Invoke(this, new EventArgs());
        }

        public override string DisplayName
        {
            get
            {
                lock (_friendlyNameLock)
                {
                    if (_friendlyName == null)
                        reloadDisplayName();
                    return _friendlyName;
                }
            }
        }

        /// <summary>
        /// Reports whether either display name changed: it compares the cached short name with the
        /// unit's, then reparses the long form from metadata, which also updates the cached fields.
        /// </summary>
        private bool reloadDisplayName()
        {
            var myChanged = false;
            lock (_friendlyNameLock)
            {
                myChanged |= _friendlyNameShort != Unit.Value.DisplayNameShort;
                myChanged |= parseDisplayName(metaConfig.FriendlyName.LongForm);
            }
            return myChanged;
        }

        private bool parseDisplayName(string friendlyNameLong)
        {
            if (friendlyNameLong == null)
            {
                Log.Warn("parseDisplayName has been called with null for: {0}", Name);
                return false;
            }
            string displayNameShort;
            string displayName;
            BaseUnit.ParseFriendlyName(friendlyNameLong, out displayNameShort, out displayName);
            // A non-empty ShortForm in metadata overrides the parsed short name, except the
            // pattern "%r [%i]" compared case-insensitively, which keeps the parsed value.
            if (!string.IsNullOrEmpty(metaConfig.FriendlyName.ShortForm) && !metaConfig.FriendlyName.ShortForm.Equals("%r [%i]", StringComparison.OrdinalIgnoreCase))
            {
                displayNameShort = metaConfig.FriendlyName.ShortForm;
            }
            // Returns true only when either cached name actually changes; a null long form returns
            // false earlier and leaves the cache untouched.
            if (_friendlyName != displayName || _friendlyNameShort != displayNameShort)
            {
                _friendlyName = displayName;
                _friendlyNameShort = displayNameShort;
                return true;
            }
            return false;
        }

        public override string DisplayId
        {
            get
            {
                lock (_friendlyNameLock)
                {
                    // Reloads when the long name is null or empty, then returns the short name,
                    // which is read outside the lock.
                    if (string.IsNullOrEmpty(_friendlyName))
                        reloadDisplayName();
                }
                return _friendlyNameShort;
            }
        }

        protected override void OnDisposing()
        {
            HostImpl.Unsubscribe(onStateChanged);
            base.OnDisposing();
        }

        private void init(Host host)
        {
            // Subscribes by the object type and id parsed from Name; each status update for that
            // service goes to onStateChanged.
            HostImpl.SubscribeServiceByName(ObjectName.Parse(Name).ObjectTypeDotId, onStateChanged);
        }

        private void onStateChanged(SItemStatus status)
        {
            lock (_lock)
            {
                // Changed clears the cached display name and reloads configuration; Removed runs
                // the removal hook and disposes; any other status except Stopping and Stopped sets
                // IsActivated to whether the service is Running. Stopping and Stopped return early
                // and leave activation unchanged.
                if (status.Status == EStatus.Changed)
                {
                    lock (_friendlyNameLock)
                    {
                        _friendlyName = null;
                    }
                    Log.Info("[PacketRevision] onConfigurationChanged name {0} revision {1}", Name, status.Changeset);
                    onConfigurationChanged();
                }
                else if (status.Status == EStatus.Removed)
                {
                    onConfigurationRemoved();
                }
                else if (status.Status != EStatus.Stopping && status.Status != EStatus.Stopped)
                {
                    IsActivated = status.Status == EStatus.Running;
                }
                else
                {
                    return;
                }
            }
            // Done after releasing _lock: for Changed, the display name is re-read and
            // OnDisplayNameChanged raised only if it differs, which holds since _friendlyName was
            // cleared, unless DisplayName was read in between.
            if (status.Status == EStatus.Changed && reloadDisplayName())
                OnDisplayNameChanged();
        }

        private SMetaConfig metaConfig
        {
            get
            {
                // Queried from the repository on every access with no caching; if the delegate is
                // not run, the default SMetaConfig is returned.
                var res = default(SMetaConfig);
                (HostImpl.AdminHelper as IAdminHelper).ConfigRepository.ExecuteMethod((ConfigRepository repo) =>
                {
                    res = repo.GetConfigPart(ObjectName.Parse(Name).ToCosName(), 2).Meta;
                });
                return res;
            }
        }

        private void onConfigurationRemoved()
        {
            // The subclass hook runs before this component disposes itself.
            OnConfigurationRemoved();
            Dispose();
        }

        public override bool Enabled
        {
            get
            {
                // The unit is used only if already loaded, avoiding a load just to answer;
                // otherwise the service counts as enabled when its startup type is AutoStart.
                if (Unit.IsAcquired)
                {
                    return Unit.Value.Enabled;
                }

                var metaConfig = this.metaConfig;
                return metaConfig.StartupType == EStartupType.AutoStart;
            }
        }
    }
}
