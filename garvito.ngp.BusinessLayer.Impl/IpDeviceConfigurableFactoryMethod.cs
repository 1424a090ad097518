/*
 * Builds a configurable creator for one discovered IP device from its discovery parameters. Create
 * and SupportedDetectorTypes both read those parameters. For models named "Generic" they first
 * obtain a device description by running autodetection against the device, then pass everything to
 * the IpDeviceServiceProvider, which creates the device or returns its detector factories. Id,
 * ServerId and Name read and write the same parameter object that Create, Equals and the Settings
 * instance use, so changing them changes what is created and what is compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;
using DeviceInfo = Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;

using garvito.ngp.Common;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class IpDeviceConfigurableFactoryMethod : IConfigurableFactoryMethod, IKludge_ACR_36878
    {
        private readonly Settings _settings;
        private readonly DiscoveredDeviceFactoryParams _deviceFactoryParams;
        private readonly IpDeviceServiceProvider _ipDeviceServiceProvider;

        public IpDeviceConfigurableFactoryMethod(IpDeviceServiceProvider provider,
            DiscoveredDeviceFactoryParams deviceFactoryParams)
        {
            // Host is required here because getDeviceDescription reaches DiscoveryIpDevice through
            // it. A missing host therefore fails at construction rather than at the first Create
            // for a generic device.
            GuardBl.ArgumentNotNull(provider.Host, "provider.Host");
            _ipDeviceServiceProvider = GuardBl.ArgumentNotNull(provider, "provider");
            _deviceFactoryParams = GuardBl.ArgumentNotNull(deviceFactoryParams, "deviceFactoryParams");

            // Settings is built from the parameter object and is what CreateParameters returns.
            _settings = new Settings(_deviceFactoryParams);
        }

        public string Id
        {
            get { return _deviceFactoryParams.DisplayId; }
            set { _deviceFactoryParams.DisplayId = value; }
        }

        public string ServerId
        {
            get { return _deviceFactoryParams.ServerId; }
            set { _deviceFactoryParams.ServerId = value; }
        }

        public string Name
        {
            get { return _deviceFactoryParams.DisplayName; }
            set { _deviceFactoryParams.DisplayName = value; }
        }

        public ISettings CreateParameters
        {
            get { return _settings; }
        }

        public void Create()
        {
            // Creates the device without a completion callback.
            Create(null);
        }

        public void Create(ComponentCreationParameters callback)
        {
            string deviceDescription = string.Empty;
            // Model is compared case-insensitively, so "generic" also qualifies. Any other model
            // is created with an empty description.
            if (_deviceFactoryParams.Model.Equals("Generic", StringComparison.OrdinalIgnoreCase))
            {
                // Vendor is compared ordinally and case-sensitively. For this one vendor a fixed
                // embedded description is decoded instead of probing the device.
                if (_deviceFactoryParams.Vendor.Equals("ACFA"))
                {
                    const string description =
                        "ewogICAiYnJhbmQiIDogIkFDRkEiLAogICAiZmlybXdhcmUiIDogImF1dG8iLAogICAibW9kZWwiIDogImdlbmVyaWMiLAogICAic2NoZW1hVmVyc2lvbiIgOiAxLAogICAidmlkZW9Tb3VyY2VzIiA6IDAKfQo=";
                    deviceDescription = CryptoHelper.DecodeFromBase64(description);
                }
                else
                {
                    deviceDescription = getDeviceDescription();
                }

                // Either branch can produce an empty description, since autodetection failures are
                // logged and return empty. For a generic model that empty result becomes a
                // NotFoundException naming the vendor, model, address and port.
                if (string.IsNullOrEmpty(deviceDescription))
                {
                    throw new NotFoundException(
                        string.Format(
                            "Can't get device description for generic device {0}:{1} with address {2}:{3}",
                            _deviceFactoryParams.Vendor,
                            _deviceFactoryParams.Model,
                            _deviceFactoryParams.LANAddress,
                            _deviceFactoryParams.IPPort));
                }
            }

            // new Version throws if DriverVersion does not parse. For example, "2.1" parses, but
            // "2" throws ArgumentException before the provider is called.
            _ipDeviceServiceProvider.Create(_deviceFactoryParams.DisplayName,
                _deviceFactoryParams.DisplayId,
                _deviceFactoryParams.ServerId,
                _deviceFactoryParams.CurrentDriverName,
                new Version(_deviceFactoryParams.DriverVersion),
                _deviceFactoryParams.Vendor,
                _deviceFactoryParams.Model,
                _deviceFactoryParams.Firmware,
                _deviceFactoryParams.LANAddress,
                _deviceFactoryParams.IPPort,
                _deviceFactoryParams.Login,
                _deviceFactoryParams.Password,
                _deviceFactoryParams.MACAddress,
                _deviceFactoryParams.BlockingConfiguration,
                _deviceFactoryParams.GeoLocationLatitude,
                _deviceFactoryParams.GeoLocationLongitude,
                _deviceFactoryParams.GeoLocationAzimuth,
                deviceDescription,
                callback );
        }

        public IDictionary<DeviceInfo.DetectorType, string[]> SupportedDetectorTypes
        {
            get
            {
                string deviceDescription = string.Empty;
                // Unlike Create, this has no fixed-description branch, so every generic device
                // goes through autodetection, including the vendor special-cased in Create.
                if (_deviceFactoryParams.Model.Equals("Generic", StringComparison.OrdinalIgnoreCase))
                {
                    deviceDescription = getDeviceDescription();

                    if (string.IsNullOrEmpty(deviceDescription))
                    {
                        throw new NotFoundException(
                            string.Format(
                                "Can't get device description for generic device {0}:{1} with address {2}:{3}",
                                _deviceFactoryParams.Vendor,
                                _deviceFactoryParams.Model,
                                _deviceFactoryParams.LANAddress,
                                _deviceFactoryParams.IPPort));
                    }
                }

                var unitCollectionItemFactories = _ipDeviceServiceProvider.GetToKnowPossibleDetectorTypes(
                    _deviceFactoryParams.CurrentDriverName,
                    new Version(_deviceFactoryParams.DriverVersion),
                    _deviceFactoryParams.Vendor,
                    _deviceFactoryParams.Model,
                    _deviceFactoryParams.Firmware,
                    deviceDescription,
                    _deviceFactoryParams.Login,
                    _deviceFactoryParams.Password);

                // Only DeviceDetectorFactory items contribute. Each property whose key contains
                // "detectorsGroup" maps the detector unit type to its default value split on
                // commas. Dictionary.Add throws ArgumentException if the same detector type would
                // be added twice.
                var detectorsTypes = new Dictionary<DeviceInfo.DetectorType, string[]>();

                foreach (var factory in unitCollectionItemFactories)
                {
                    var deviceDetectorFactory = factory as DeviceDetectorFactory;
                    if (deviceDetectorFactory != null)
                    {
                        foreach (var unitProperty in deviceDetectorFactory.DetectorUnitType.Properties)
                        {
                            if (unitProperty.Key.Contains("detectorsGroup"))
                            {
                                // The default value is cast to string and split without removing
                                // empty entries, so "motion,tamper" gives two items and "a,,b"
                                // gives three.
                                detectorsTypes.Add(deviceDetectorFactory.DetectorUnitType, ((string)unitProperty.Value.DefaultValue).Split(','));
                            }
                        }
                    }
                }

                return detectorsTypes;
            }
        }

        public UnitCreationFlags CreationFlags
        {
            get { return _deviceFactoryParams.Status; }
        }

        public override bool Equals(object obj)
        {
            // Same-instance check, which skips the key comparisons below.
            if (this == obj)
            {
                return true;
            }

            var otherMethod = obj as IpDeviceConfigurableFactoryMethod;

            if (otherMethod != null)
            {
                return _deviceFactoryParams.Equals(otherMethod._deviceFactoryParams);
            }

            // Matches an existing IpDevice by comparing a DeviceKey from its connection info with
            // one built from this LAN address, MAC address and vendor. A device without connection
            // info never matches.
            var device = obj as IpDevice;

            if (device != null && device.ConnectionInfo != null)
            {
                var deviceKey = new DeviceKey(device.ConnectionInfo);
                var factoryKey = new DeviceKey(_deviceFactoryParams.LANAddress,
                    _deviceFactoryParams.MACAddress,
                    _deviceFactoryParams.Vendor);
                return deviceKey == factoryKey;
            }

            return false;
        }

        private string getDeviceDescription()
        {
            string res = string.Empty;
            string address =
                $"{_deviceFactoryParams.LANAddress}:{_deviceFactoryParams.IPPort}:{_deviceFactoryParams.Login}:{_deviceFactoryParams.Password}";
            try
            {
                var deviceInfos = _ipDeviceServiceProvider.Host.DiscoveryIpDevice.Autodetect(address,
                    _deviceFactoryParams.Vendor);
                // Autodetection may return several results. Only the first with a non-empty
                // description is used, and none gives an empty result.
                var foundDeviceInfo = deviceInfos.FirstOrDefault(deviceInfo => !string.IsNullOrEmpty(deviceInfo.DeviceDescription));

                if (foundDeviceInfo == null)
                {
                    return res;
                }
                res = foundDeviceInfo.DeviceDescription;
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while getting device description");
            }
            return res;
        }
    }
}
