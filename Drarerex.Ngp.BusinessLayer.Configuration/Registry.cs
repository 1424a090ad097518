/*
 * The registry of unit types: each kind of object in the configuration repository has a type name (the
 * object-type part of its name, e.g. "DeviceIpint" in "hosts/NODE/DeviceIpint.1/..."), and the registry maps
 * it to the unit class that is its typed view, and back. RepositoryManager hands out the registry.
 * Written from 044's callers (NgpApplicationUnit.GetNgpType<T>, RepositoryManager.Get().UnitTypeRegistry).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConfiguratorInterface;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl
{
    /// <summary>The configuration names a type or holds a value the model does not know.</summary>
    public class InvalidConfigurationException : Exception
    {
        public InvalidConfigurationException(string message) : base(message) { }
    }

    public class UnitTypeRegistry
    {
        private readonly Dictionary<string, Type> _types = new Dictionary<string, Type>(StringComparer.Ordinal);
        private readonly List<DeviceType> _deviceTypes = new List<DeviceType>();
        private readonly List<DetectorEngineType> _detectorEngineTypes = new List<DetectorEngineType>();

        public UnitTypeRegistry()
        {
            Register("DeviceIpint", typeof(DeviceUnit));
            Register("ACFA", typeof(GrpcDeviceUnit));
            Register("VideoDecoder", typeof(VideoDecoderUnit));
            Register("AudioDecoder", typeof(AudioDecoderUnit));
            Register("AVDetector", typeof(AVDetectorUnit));
            Register("AppDataDetector", typeof(AppDataDetectorUnit));
            Register("MMExportAgent", typeof(MMExportAgentUnit));
            Register("GSMModule", typeof(GsmNotifierUnit));
            Register("EMailModule", typeof(MailNotifierUnit));
            Register("VMDA_DB", typeof(VmdaDatabaseUnit));
            Register("HttpServer", typeof(WebServerUnit));
            Register("TimeSynchronizer", typeof(NTPServiceUnit));
            Register("AudioMonitor", typeof(AudioMonitorUnit));
            Register("MultiPlayer", typeof(MultiPlayerUnit));
            Register("AVIFilePlayer", typeof(AVIFilePlayerUnit));
            Register("OfflineAnalytics", typeof(OfflineAnalyticsUnit));
            Register("RealtimeRecognizer", typeof(RealtimeRecognizerUnit));
            Register("RealtimeRecognizerExternal", typeof(RealtimeRecognizerExternalUnit));
            Register("ObjectSearcher", typeof(ObjectSearcherUnit));
            Register("MultimediaStorage", typeof(MultimediaStorageUnit));
        }

        /// <summary>Maps a type name to its unit class; a name stands for one class only.</summary>
        public void Register(string typeName, Type unitType)
        {
            if (!typeof(NgpApplicationUnit).IsAssignableFrom(unitType))
                throw new ArgumentException(unitType + " is not an application unit", "unitType");
            _types[typeName] = unitType;
        }

        /// <summary>The unit class of a type name; an unknown name is an invalid configuration.</summary>
        public Type GetUnitType(string typeName)
        {
            Type type;
            if (typeName == null || !_types.TryGetValue(typeName, out type))
                throw new InvalidConfigurationException(string.Format("Unknown unit type '{0}'", typeName));
            return type;
        }

        /// <summary>The type name of a unit class (of its nearest registered base class).</summary>
        public string GetTypeName(Type unitType)
        {
            for (var t = unitType; t != null; t = t.BaseType)
                foreach (var pair in _types)
                    if (pair.Value == t)
                        return pair.Key;
            throw new InvalidConfigurationException(string.Format("The unit class {0} has no type name", unitType));
        }

        /// <summary>The unit of the object named id, made by the class its type name maps to.</summary>
        public NgpApplicationUnit CreateUnit(string id, IAdminHelper adminHelper, bool isNew)
        {
            var type = GetUnitType(garvito.ngp.Common.ObjectName.Parse(id).ObjectType);
            return (NgpApplicationUnit)Activator.CreateInstance(type, id, adminHelper, isNew);
        }

        public IEnumerable<DeviceType> DeviceTypes { get { return _deviceTypes; } }

        public void AddDeviceType(DeviceType type) { _deviceTypes.Add(type); }

        public void AddDetectorEngineType(DetectorEngineType type) { _detectorEngineTypes.Add(type); }

        public DetectorEngineType GetDetectorEngineType(string driverName, string driverVersion, string detectorEngineName)
        {
            var type = _detectorEngineTypes.FirstOrDefault(t => t.Driver.Name == driverName && t.Id == detectorEngineName
                                                             && (driverVersion == null || t.Driver.Version.ToString() == driverVersion));
            if (type == null)
                throw new InvalidConfigurationException(string.Format("Unknown detector engine '{0}' of driver {1} {2}", detectorEngineName, driverName, driverVersion));
            return type;
        }
    }

    /// <summary>The process's access to the configuration model: its registry of unit types.</summary>
    public class RepositoryManager
    {
        private static readonly RepositoryManager _instance = new RepositoryManager();

        private RepositoryManager() { UnitTypeRegistry = new UnitTypeRegistry(); }

        public static RepositoryManager Get() { return _instance; }

        public UnitTypeRegistry UnitTypeRegistry { get; private set; }
    }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo
{
    public class Driver
    {
        public Driver(string name, Version version) { Name = name; Version = version; }
        public string Name { get; private set; }
        public Version Version { get; private set; }
    }

    /// <summary>A device model a driver supports.</summary>
    public class Model
    {
        public Model(string vendor, string name, string firmware, bool isObsolete)
        {
            Vendor = vendor; Name = name; Firmware = firmware; IsObsolete = isObsolete;
        }
        public string Vendor { get; private set; }
        public string Name { get; private set; }
        public string Firmware { get; private set; }
        public bool IsObsolete { get; private set; }
    }

    /// <summary>The devices one driver serves.</summary>
    public class DeviceType : UnitType
    {
        public DeviceType(string id, Driver driver) : base(id) { Driver = driver; Models = new List<Model>(); }
        public IList<Model> Models { get; private set; }
    }

    public class DetectorEngineType : UnitType
    {
        public DetectorEngineType(string id, Driver driver) : base(id) { Driver = driver; DetectorTypes = new List<UnitType>(); }
        public IList<UnitType> DetectorTypes { get; private set; }
    }

    /// <summary>A kind of device node (a sub-device of a device) and the kinds of nodes beneath it.</summary>
    public partial class DeviceNodeType : UnitType
    {
        public DeviceNodeType(string id) : base(id) { Children = new List<DeviceNodeType>(); }
        public IList<DeviceNodeType> Children { get; private set; }
    }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl
{
    /// <summary>The folders add-ons (drivers, detector modules and their images) are installed under.</summary>
    public static class AddonPathHelper
    {
        /// <summary>The program's own folder, then the shared drivers folder where it exists (as 051's receivers find it).</summary>
        public static IEnumerable<string> Paths
        {
            get
            {
                yield return AppDomain.CurrentDomain.BaseDirectory;
                var programFiles = Environment.GetEnvironmentVariable("ProgramFiles(x86)") ?? Environment.GetEnvironmentVariable("ProgramFiles");
                if (programFiles != null)
                {
                    var drivers = System.IO.Path.Combine(programFiles, @"Common Files\Belnorio\Drivers");
                    if (System.IO.Directory.Exists(drivers))
                        yield return drivers;
                }
            }
        }
    }
}
