/*
 * Devices found on the network or listed by the drivers (DeviceInfo), and what the creation page of a device
 * offers: the found device's driver, model, address and credentials, and the names the new device gets.
 * Written from 044's Discovery, IpDeviceDiscoveryProvider, FactoryMethodContext, IpDeviceServiceProvider and
 * IpDeviceConfigurableFactoryMethod.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using garvito.ngp.Common.OffersPropertyNames;

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl
{
    /// <summary>A device by the values of its discovery offer (or of a driver's model), under the offer's property names.</summary>
    public class DeviceInfo : IDeviceInfo
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public DeviceInfo() { }

        /// <summary>A model a driver supports.</summary>
        public DeviceInfo(string vendor, string model, string firmware, string driverName, string driverVersion)
        {
            SetValue(PropertyName.VENDOR, vendor);
            SetValue(PropertyName.MODEL, model);
            SetValue(PropertyName.FIRMWARE_VERSION, firmware);
            SetValue(PropertyName.DRIVER, driverName);
            SetValue(PropertyName.DRIVER_VERSION, driverVersion);
        }

        public void SetValue(string name, string value) { _values[name] = value; }

        private string Get(string name) { string v; return _values.TryGetValue(name, out v) && v != null ? v : string.Empty; }

        public string Name { get { return Get("name"); } }
        public string Vendor { get { return Get(PropertyName.VENDOR); } }
        public string Model { get { return Get(PropertyName.MODEL); } set { SetValue(PropertyName.MODEL, value); } }
        public string Firmware { get { return Get(PropertyName.FIRMWARE_VERSION); } }
        public string DriverName { get { return Get(PropertyName.DRIVER); } }
        public string DriverVersion { get { return Get(PropertyName.DRIVER_VERSION); } }
        public string DeviceDescription { get { return Get("device_description"); } }
        public string LANAddress { get { return Get(PropertyName.IP_ADDRESS); } }
        public ushort LANPort { get { ushort port; return ushort.TryParse(Get(PropertyName.IP_PORT), out port) ? port : (ushort)80; } }
        public string MACAddress { get { return Get(PropertyName.MAC_ADDRESS); } }
        public IConnectionInfo ConnectionInfo { get { return this; } }
    }

    /// <summary>The creation of a device among those found on the network: it starts with the first found device's values.</summary>
    public class DiscoveredDeviceFactoryParams
    {
        public DiscoveredDeviceFactoryParams(IEnumerable<IDeviceInfo> devices)
        {
            var device = devices.FirstOrDefault();
            Vendor = Model = Firmware = LANAddress = MACAddress = CurrentDriverName = DriverVersion = Login = Password = string.Empty;
            DisplayName = DisplayId = ServerId = string.Empty;
            IPPort = 80;
            if (device == null)
                return;
            Vendor = device.Vendor; Model = device.Model; Firmware = device.Firmware;
            LANAddress = device.LANAddress; IPPort = device.LANPort; MACAddress = device.MACAddress;
            CurrentDriverName = device.DriverName; DriverVersion = device.DriverVersion;
        }

        public string DisplayName { get; set; }
        public string DisplayId { get; set; }
        public string ServerId { get; set; }
        public string Vendor { get; set; }
        public string Model { get; set; }
        public string Firmware { get; set; }
        public string CurrentDriverName { get; set; }
        public string DriverVersion { get; set; }
        public string LANAddress { get; set; }
        public ushort IPPort { get; set; }
        public string MACAddress { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public bool BlockingConfiguration { get; set; }
        public double GeoLocationLatitude { get; set; }
        public double GeoLocationLongitude { get; set; }
        public double GeoLocationAzimuth { get; set; }
        [Browsable(false)] public UnitCreationFlags Status { get; set; }

        /// <summary>A driver's model serves a found device: same vendor and model, and the driver the device names if it names one.</summary>
        public static bool IsSatisfyCondition(IDeviceInfo info, IDeviceInfo condition)
        {
            return string.Equals(info.Vendor, condition.Vendor, StringComparison.OrdinalIgnoreCase)
                && string.Equals(info.Model, condition.Model, StringComparison.OrdinalIgnoreCase)
                && (string.IsNullOrEmpty(condition.DriverName) || string.Equals(info.DriverName, condition.DriverName, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>The creation of a device that was not found: the user gives its values.</summary>
    public class DeviceFactoryParams : DiscoveredDeviceFactoryParams
    {
        public DeviceFactoryParams() : base(new IDeviceInfo[0]) { }
    }
}
