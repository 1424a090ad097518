/*
 * Values 044's core reads and sets on the parts of a device and on service units: device node events and
 * operations, telemetry presets and tag-and-track, joystick axes and buttons, the I/O device of a ray or
 * relay, a text event source's links to cameras, the ports a notifier or text source may use, notifier
 * recipients, decoder sources, recognizer lists, offline analytics sources and endpoints, and the device-level
 * resets. Kept in the units' values (lists one item a line) so that they load from and save to the packet.
 * Written from 044's DeviceNode, TelemetryChannel, TelemetryControlSession, IoDeviceChannel, Ray, Relay,
 * TextEventSource, CameraContainer, main.cs, NTPServiceFactory, IpDevice, IpDeviceServiceProvider,
 * OfflineAnalyticsManager, RecognizerExternalFactory, ServiceComponent, MaskedEventGetter and Host.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ConfiguratorInterface;
using garvito.ngp.BusinessLayer;
using Tracker = garvito.ru.Equipment.Observer_package.Tracker;

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl
{
    public abstract partial class BaseUnit
    {
        /// <summary>Splits a friendly name "short.display" into its short name and display name (no dot: no short name).</summary>
        public static void ParseFriendlyName(string friendlyNameLong, out string displayNameShort, out string displayName)
        {
            var dot = friendlyNameLong.IndexOf('.');
            displayNameShort = dot < 0 ? string.Empty : friendlyNameLong.Substring(0, dot);
            displayName = dot < 0 ? friendlyNameLong : friendlyNameLong.Substring(dot + 1);
        }

        public string DisplayNameShort { get { return GetValue("DisplayNameShort", string.Empty); } set { SetValue("DisplayNameShort", value); } }

        /// <summary>What each role may do with the object, kept in the value "Permissions".</summary>
        [Browsable(false)] public UnitPermissions Permissions { get { return new UnitPermissions(this); } }

        /// <summary>The unit is no longer used: its listeners are dropped.</summary>
        public virtual void Dispose()
        {
            PropertyChanged = null;
            Loaded = null;
            Saved = null;
            IsModifiedChanged = null;
        }

        /// <summary>Lines "a|b|..." of a list value, split.</summary>
        internal IEnumerable<string[]> Rows(string name) { return GetList(name).Select(l => l.Split('|')); }

        internal System.Collections.ObjectModel.ObservableCollection<string> List(string name) { return GetList(name); }
    }

    /// <summary>A unit's permissions: "role|operation|restrictions" lines, the object (facility) being the unit.</summary>
    public class UnitPermissions
    {
        private readonly BaseUnit _unit;

        internal UnitPermissions(BaseUnit unit) { _unit = unit; }

        private IEnumerable<string[]> Rows { get { return _unit.Rows("Permissions"); } }

        /// <summary>The operations the role may perform and the restrictions of each.</summary>
        public Tuple<Guid[], string[]> GetForRole(Guid roleId)
        {
            var rows = Rows.Where(f => new Guid(f[0]) == roleId).ToList();
            return Tuple.Create(rows.Select(f => new Guid(f[1])).ToArray(), rows.Select(f => f.Length > 2 ? f[2] : string.Empty).ToArray());
        }

        /// <summary>Gives the role these operations (and only these); false when it had them already.</summary>
        public bool SetForRole(Guid roleId, Guid[] operations, string[] restrictions)
        {
            var old = GetForRole(roleId);
            if (old.Item1.SequenceEqual(operations) && old.Item2.SequenceEqual(restrictions))
                return false;
            var list = _unit.List("Permissions");
            foreach (var line in list.Where(l => new Guid(l.Split('|')[0]) == roleId).ToList())
                list.Remove(line);
            for (int i = 0; i < operations.Length; i++)
                list.Add(roleId + "|" + operations[i] + "|" + restrictions[i]);
            return true;
        }

        /// <summary>The entries of the configuration's access control list.</summary>
        public IEnumerable<garvito.ru.InfraServer._New.SPermission> Dump()
        {
            return Rows.Select(f => new garvito.ru.InfraServer._New.SPermission(f[0], f[1], _unit.Id, f.Length > 2 ? f[2] : string.Empty)).ToList();
        }
    }

    public abstract partial class NgpApplicationUnit
    {
        /// <summary>Hands settings to the running application (its Configurable object); false when it can't be reached.</summary>
        public bool SendToConfigurable(omg.org.CosTrading._Property[] properties, bool isMeta)
        {
            var client = AdminHelper as IClientHelper;
            try
            {
                var configurable = client == null ? null : client.ResolveObject(Id + "/Configurable") as garvito.ru.InfraServer.StructuredConfig.Configurable;
                if (configurable == null)
                    return false;
                configurable.ApplyProperties(properties, isMeta);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public partial class NTPServiceUnit
    {
        /// <summary>Raised when a new unit has been created in the repository.</summary>
        public event EventHandler Added;

        public override void Save()
        {
            var wasNew = IsNew;
            base.Save();
            var handler = Added;
            if (wasNew && handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel
{
    using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;

    public partial class DeviceUnit
    {
        private static readonly string[] Identity = { "DriverName", "DriverVersion", "Vendor", "Model", "Firmware", "ActualFirmware",
            "DeviceDescription", "Login", "Password", "EventChannel", "IPAddress", "IPPort", "MACAddress", "SupportedDetectorTypes", "SupportedDeviceNodeTypes",
            "IsBlockingConfigurationSupported", "Links", "Memberships", "Enabled" };

        /// <summary>Sets the device's settings back to their defaults; what names and reaches the device, its links and its parts stay.</summary>
        public void ResetToDefaultProperties() { ResetValues(Identity); }

        /// <summary>The driver lets the device's own configuration be locked.</summary>
        public bool IsBlockingConfigurationSupported { get { return GetValue("IsBlockingConfigurationSupported", false); } }

        /// <summary>Drops unsaved changes of the device and its parts: reads them again from the repository.</summary>
        public void ResetEquipment() { Load(); }

        /// <summary>A generic device's parts follow its description: takes the description found anew.</summary>
        public void UpdateGenericTopology(string deviceDescription) { DeviceDescription = deviceDescription; }
    }

    public partial class GrpcDeviceUnit
    {
        /// <summary>The device's id among the ACFA devices (the object id of "ACFA.id").</summary>
        public string ShortName { get { return garvito.ngp.Common.ObjectName.Parse(Id).ObjectId; } }
    }

    /// <summary>A device part that may belong to one of the device's video channels (-1: to none).</summary>
    public class RelatedBaseUnit : DevicePartUnit
    {
        public RelatedBaseUnit(string id) : base(id) { }
        public int RelatedChannel { get { return GetValue("RelatedChannel", -1); } set { SetValue("RelatedChannel", value); } }
    }

    public partial class DeviceNodeUnit
    {
        /// <summary>The node's events and operations as the driver declares them: id to name, "id|name" lines.</summary>
        [Browsable(false)] public IDictionary<string, string> Events { get { return Rows("Events").ToDictionary(f => f[0], f => f.Length > 1 ? f[1] : f[0]); } }
        [Browsable(false)] public IDictionary<string, string> Operations { get { return Rows("Operations").ToDictionary(f => f[0], f => f.Length > 1 ? f[1] : f[0]); } }
    }

    public partial class TelemetryUnit
    {
        /// <summary>The cameras tag-and-track turns the telemetry to, with the preset for each: "camera|preset" lines.</summary>
        [Browsable(false)]
        public IList<Tracker> TagTrackTrackers
        {
            get { return Rows("TagTrackTrackers").Select(f => new Tracker(f[0], int.Parse(f[1]))).ToList(); }
            set { SetValue("TagTrackTrackers", string.Join("\n", value.Select(t => t.Camera + "|" + t.Preset))); }
        }

        public TagTrackPriority TagTrackPriority { get { return GetValue("TagTrackPriority", TagTrackPriority.None); } set { SetValue("TagTrackPriority", value); } }
        public int TagTrackFrequency { get { return GetValue("TagTrackFrequency", 0); } set { SetValue("TagTrackFrequency", value); } }
        /// <summary>Presets are kept on the device itself, not as positions here.</summary>
        public bool UseDevicePresets { get { return GetValue("UseDevicePresets", false); } set { SetValue("UseDevicePresets", value); } }
        /// <summary>The device can move: the choice to keep presets on it is shown.</summary>
        [Browsable(false)] public bool SavePresetsOnDeviceVisibility { get { return GetValue("SavePresetsOnDeviceVisibility", false); } set { SetValue("SavePresetsOnDeviceVisibility", value); } }
        public bool DiscreteOverContinous { get { return GetValue("DiscreteOverContinous", false); } set { SetValue("DiscreteOverContinous", value); } }

        public void SetPreset(int index, DeviceConfiguration.PresetInfo preset) { Presets[index] = preset; SetDirty(); }

        public void RemovePreset(int index) { if (Presets.Remove(index)) SetDirty(); }
    }

    /// <summary>A joystick axis or button: its name and value.</summary>
    public class IoControl
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public partial class IoDeviceUnit
    {
        /// <summary>The joystick's axes and buttons as the driver declares them ("name|value" lines).</summary>
        [Browsable(false)] public IList<IoControl> Axes { get { return Rows("Axes").Select(f => new IoControl { Name = f[0], Value = f[1] }).ToList(); } }
        [Browsable(false)] public IList<IoControl> Buttons { get { return Rows("Buttons").Select(f => new IoControl { Name = f[0], Value = f[1] }).ToList(); } }
    }

    public partial class RayUnit
    {
        /// <summary>The number of the I/O device the ray is on.</summary>
        public int IoDeviceId { get { return GetValue("IoDeviceId", 0); } set { SetValue("IoDeviceId", value); } }
    }

    public partial class RelayUnit
    {
        public int IoDeviceId { get { return GetValue("IoDeviceId", 0); } set { SetValue("IoDeviceId", value); } }
    }

    public partial class TextEventSourceUnit
    {
        /// <summary>A link of the text source to a camera: the stream's id and the camera.</summary>
        public class Link
        {
            public string Id { get; set; }
            public string Source { get; set; }
        }

        private List<Link> _links;

        /// <summary>The cameras the text goes to, kept as "id|camera" lines; changes are written on Save.</summary>
        [Browsable(false)]
        public List<Link> Links
        {
            get { return _links ?? (_links = Rows("Links").Select(f => new Link { Id = f[0], Source = f[1] }).ToList()); }
        }

        internal override void BeforeSave()
        {
            if (_links != null)
                SetValue("Links", string.Join("\n", _links.Select(l => l.Id + "|" + l.Source)));
        }

        internal override void AfterLoad() { _links = null; base.AfterLoad(); }

        /// <summary>The serial ports the text may come from (the choices of Port).</summary>
        public string[] SerialPorts { get; private set; }

        [VariableValueEnum("SerialPorts")]
        public string Port { get { return GetValue("Port", string.Empty); } set { SetValue("Port", value); } }

        public void UpdateSerialPorts(IEnumerable<string> serialPorts) { SerialPorts = serialPorts.ToArray(); }
    }

    public partial class GsmNotifierUnit
    {
        /// <summary>The phone numbers messages go to.</summary>
        public string To { get { return GetValue("To", string.Empty); } set { SetValue("To", value); } }

        /// <summary>The ports a modem may be on: the GSM modems' ports, then the other serial ports (the choices of Port).</summary>
        public string[] Ports { get; private set; }

        [VariableValueEnum("Ports")]
        public string Port { get { return GetValue("Port", string.Empty); } set { SetValue("Port", value); } }

        public void UpdateGsmPorts(IDictionary<string, string> gsmModemPorts, IEnumerable<string> serialPorts)
        {
            Ports = (gsmModemPorts ?? new Dictionary<string, string>()).Keys.Concat(serialPorts ?? new string[0]).Distinct().ToArray();
        }
    }

    public partial class MailNotifierUnit
    {
        /// <summary>The addresses mail goes to.</summary>
        public string Recipients { get { return GetValue("Recipients", string.Empty); } set { SetValue("Recipients", value); } }
    }

    public partial class VideoDecoderUnit
    {
        /// <summary>The stream the decoder takes, and the camera stream it comes from.</summary>
        public string Source { get { return GetValue("Source", string.Empty); } set { SetValue("Source", value); } }
        public string Origin { get { return GetValue("Origin", string.Empty); } set { SetValue("Origin", value); } }
    }

    public partial class AudioDecoderUnit
    {
        public string Source { get { return GetValue("Source", string.Empty); } set { SetValue("Source", value); } }
        public string Origin { get { return GetValue("Origin", string.Empty); } set { SetValue("Origin", value); } }
    }

    /// <summary>The NGP configuration's kinds, as 044 names them (NGPConfiguration.RecognizerExternalType).</summary>
    public static class NGPConfiguration
    {
        /// <summary>What an external recognizer recognizes.</summary>
        public enum RecognizerExternalType { FacesOnly }
    }

    public partial class RealtimeRecognizerExternalUnit
    {
        public NGPConfiguration.RecognizerExternalType RecognizerType
        {
            get { return GetValue("RecognizerType", NGPConfiguration.RecognizerExternalType.FacesOnly); }
            set { SetValue("RecognizerType", value); }
        }

        /// <summary>The list the recognizer matches against.</summary>
        public string ListId { get { return GetValue("ListId", string.Empty); } set { SetValue("ListId", value); } }
        public string ListName { get { return GetValue("ListName", string.Empty); } set { SetValue("ListName", value); } }
        public double ListMinimalScore { get { return GetValue("ListMinimalScore", 0.0); } set { SetValue("ListMinimalScore", value); } }
    }

    public class MultimediaStorageUnit : ServiceUnit
    {
        public MultimediaStorageUnit(string id, IAdminHelper adminHelper, bool isNew) : base(id, adminHelper, isNew) { }
    }

    public partial class OfflineAnalyticsUnit
    {
        /// <summary>A source of application data the offline analytics writes.</summary>
        public class VmdaEndpointInfo
        {
            public string AccessPoint { get; set; }
            public string Origin { get; set; }
            public AppDataType Type { get; set; }
        }

        /// <summary>The archive's stream the analytics replays.</summary>
        public string Source { get { return GetValue("Source", string.Empty); } set { SetValue("Source", value); } }

        /// <summary>The offers the analytics publishes for its archive (the archive adds them to its own).</summary>
        [Browsable(false)] public List<ServiceOffer> Offers { get { return _offers; } }
        private readonly List<ServiceOffer> _offers = new List<ServiceOffer>();

        /// <summary>The data sources the analytics object publishes, as its packet lists them ("type|access point|origin" lines).</summary>
        public List<VmdaEndpointInfo> GetVmdaEndpoints()
        {
            return Rows("VmdaEndpoints").Select(f => new VmdaEndpointInfo
            {
                Type = (AppDataType)Enum.Parse(typeof(AppDataType), f[0]), AccessPoint = f[1], Origin = f.Length > 2 ? f[2] : string.Empty
            }).ToList();
        }
    }
}
