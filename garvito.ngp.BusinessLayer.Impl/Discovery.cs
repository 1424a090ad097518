/*
 * Fixes DiscoveryBase to one offer type, so callers can search, list devices and autodetect
 * without naming it. Each offer returned becomes a DeviceInfo filled from the offer's name/value
 * properties.
 */
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using omg.org.CosTrading;
using garvito.ngp.Common;
using garvito.ru.Discovery;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class Discovery : DiscoveryBase, IDiscovery
    {
        public const string DEVICE_IPINT_DISCOVERY_OFFER_TYPE = "IPINT30_IP_MMSS_Device";

        public Discovery(Robust<DeviceDiscovery> deviceDescovery, Domain domain) : base(deviceDescovery, domain)
        {            
        }

        public void Search()
        {
            Search(DEVICE_IPINT_DISCOVERY_OFFER_TYPE);
        }
        public IEnumerable<IDeviceInfo> Devices
        {
            get { return offers2DeviceInfoList(Results(DEVICE_IPINT_DISCOVERY_OFFER_TYPE)); }
        }

        public IEnumerable<IDeviceInfo> Autodetect(string connectInfo, string brand)
        {
            return offers2DeviceInfoList(Autodetect(DEVICE_IPINT_DISCOVERY_OFFER_TYPE, connectInfo, brand));
        }

        /// <summary>
        /// A lazy iterator: Devices and Autodetect fetch their offers when called, but each
        /// DeviceInfo is built only as the caller enumerates. Null offers give an empty sequence.
        /// Each property value is cast to string, so a value of another type throws during
        /// enumeration.
        /// </summary>
        private IEnumerable<IDeviceInfo> offers2DeviceInfoList(IEnumerable<Offer> offers)
        {
            if (offers == null)
                yield break;
            foreach (var o in offers)
            {
                var info = new DeviceInfo();
                foreach (var p in o.properties)
                {
                    info.SetValue(p.name, (string)p.value.Value);
                }
                yield return info;
            }            
        }
    }
}
