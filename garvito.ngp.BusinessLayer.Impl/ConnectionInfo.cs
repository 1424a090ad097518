/*
 * Builds a read-only snapshot of a device's network and driver details from a property dictionary,
 * such as the properties of a trading offer. Vendor, model, driver name, IP address and MAC
 * address are read with the dictionary indexer, so a missing key throws KeyNotFoundException.
 * Firmware version, driver version and port are optional and fall back to defaults.
 */
using System;
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.Common;
using garvito.ngp.Common.OffersPropertyNames;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class ConnectionInfo : IConnectionInfo
    {
        public ConnectionInfo(Dictionary<string, object> properties)
        {
            // `as string` yields null rather than throwing when a value is present but is not a
            // string.
            Vendor = properties[PropertyName.VENDOR] as string;
            Model = properties[PropertyName.MODEL] as string;
            // An absent firmware key gives an empty string, not null. DriverVersion below follows
            // the same rule.
            Firmware = properties.ContainsKey(PropertyName.FIRMWARE_VERSION) ? properties[PropertyName.FIRMWARE_VERSION] as string : string.Empty;
            DriverName = properties[PropertyName.DRIVER] as string;
            DriverVersion = properties.ContainsKey(PropertyName.DRIVER_VERSION) ? properties[PropertyName.DRIVER_VERSION] as string : string.Empty;
            LANAddress = properties[PropertyName.IP_ADDRESS] as string;
            // Convert.ToUInt16 accepts a number or a numeric string, so either 8080 or "8080"
            // gives 8080. A value outside 0..65535 throws OverflowException. A missing port key
            // defaults to 80.
            LANPort = properties.ContainsKey(PropertyName.IP_PORT) ? Convert.ToUInt16(properties[PropertyName.IP_PORT]) : (ushort)80;
            MACAddress = properties[PropertyName.MAC_ADDRESS] as string;
        }

        public string Vendor
        {
            get;
            private set;
        }

        /// <summary>
        /// Model is the only property with a public setter. Every other property is fixed by the
        /// constructor.
        /// </summary>
        public string Model
        {
            get;
            set;
        }

        public string Firmware
        {
            get;
            private set;
        }

        public string DriverName
        {
            get;
            private set;
        }

        public string DriverVersion
        {
            get;
            private set;
        }

        public string LANAddress
        {
            get;
            private set;
        }

        public ushort LANPort
        {
            get;
            private set;
        }

        public string MACAddress
        {
            get;
            private set;
        }
    }
}
