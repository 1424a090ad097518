/*
 * Gives equipment-bound notifiers a shared base: it fixes the notifier type, reports no licensed
 * features, and raises ConfigurationChanged for subclasses, each of which supplies its own Test
 * controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.Common;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using ConfiguratorInterface;
using GuiClient;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal abstract class DeviceNotifierBase<T> : EquipmentEventComponent<T>, INotifier
        where T : BaseUnit
    {
        public abstract INotifierTestControler Test(params object[] parameters);

        public DeviceNotifierBase(IpDevice ipDevice, NotifierType type, string accessPoint, string friendlyNameOffer, Common.Lazy<T> unit)
            : base(ipDevice, accessPoint, Utils.SimpleAccessPoint2Id(accessPoint), friendlyNameOffer, unit)
        {
            _type = type;
        }
        public NotifierType Type { get { return _type; } }
        /// <summary>
        /// An empty sequence, not null, so callers can enumerate it without checking.
        /// </summary>
        public IEnumerable<IRestriction> LicensedFeatures { get { return Enumerable.Empty<IRestriction>(); } }

        protected void onConfigurationChanged()
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot cause a null dereference.
            EventHandler handler = ConfigurationChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }
        public event EventHandler ConfigurationChanged;

        private NotifierType _type;
    }
}
