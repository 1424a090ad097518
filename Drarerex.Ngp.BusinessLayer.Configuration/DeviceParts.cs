/*
 * What 044's device objects read from and hand to the units of a device and its parts beyond their values:
 * the settings the generic driver reports (JSON), a telemetry's presets, the visualisations of a device node's
 * type, the typed endpoints a detector takes its data from. Written from 044's and 049's callers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using garvito.ngp.BusinessLayer;

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.Generic
{
    /// <summary>A unit that keeps the settings the generic driver reports for it (or for its child of an id).</summary>
    public interface IGenericPropertiesHolder
    {
        void UpdateGenericProperties(string jsonData, int childId);
    }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl
{
    public class DeviceConfiguration
    {
        /// <summary>A telemetry preset: kept on the device, or by its absolute position.</summary>
        public class PresetInfo
        {
            public string label;
            public bool SavedOnDevice;
            public int absolutePan, absoluteTilt, absoluteZoom;
        }
    }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel
{
    using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;

    public class JsonStringEventArgs : EventArgs
    {
        public JsonStringEventArgs(string jsonString) { this.jsonString = jsonString; }
        public readonly string jsonString;
    }

    /// <summary>A source of data of one kind a detector takes.</summary>
    public class TypedEndpoint
    {
        public AppDataType type;
        public string endpoint;
    }

    public partial class DevicePartUnit : Generic.IGenericPropertiesHolder
    {
        /// <summary>The generic driver's settings of this part (JSON), by child id (0: the part itself).</summary>
        public string GetGenericProperties(int childId) { return GetValue(GenericKey(childId), string.Empty); }

        public void UpdateGenericProperties(string jsonData, int childId) { SetValue(GenericKey(childId), jsonData); }

        internal static string GenericKey(int childId) { return childId == 0 ? "GenericProperties" : "GenericProperties." + childId; }
    }

    public partial class DeviceUnit : Generic.IGenericPropertiesHolder
    {
        public string GetGenericProperties(int childId) { return GetValue(DevicePartUnit.GenericKey(childId), string.Empty); }

        public void UpdateGenericProperties(string jsonData, int childId) { SetValue(DevicePartUnit.GenericKey(childId), jsonData); }
    }

    public partial class TelemetryUnit
    {
        private Dictionary<int, DeviceConfiguration.PresetInfo> _presets;

        /// <summary>The presets by index, kept in the value "Presets" as index|label|on device|pan|tilt|zoom lines.</summary>
        public IDictionary<int, DeviceConfiguration.PresetInfo> Presets
        {
            get
            {
                if (_presets == null)
                    _presets = GetValue("Presets", string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(l => l.Split('|')).ToDictionary(f => int.Parse(f[0]), f => new DeviceConfiguration.PresetInfo
                        {
                            label = f[1], SavedOnDevice = bool.Parse(f[2]),
                            absolutePan = int.Parse(f[3]), absoluteTilt = int.Parse(f[4]), absoluteZoom = int.Parse(f[5])
                        });
                return _presets;
            }
        }

        /// <summary>Writes the presets into the values (the owner's Save takes them from there).</summary>
        internal override void BeforeSave()
        {
            if (_presets != null)
                SetValue("Presets", string.Join("\n", _presets.Select(p => string.Join("|", p.Key, p.Value.label.Replace("|", "/").Replace("\n", " "),
                    p.Value.SavedOnDevice, p.Value.absolutePan, p.Value.absoluteTilt, p.Value.absoluteZoom))));
        }

        internal override void AfterLoad() { _presets = null; base.AfterLoad(); }
    }

    public partial class GrpcDeviceUnit
    {
        /// <summary>The device's settings as its gRPC driver takes them (JSON).</summary>
        public string JsonSettings { get { return GetValue("JsonSettings", string.Empty); } set { SetValue("JsonSettings", value); } }

        /// <summary>Raised on Save with the settings, for the device to apply them.</summary>
        public event EventHandler<JsonStringEventArgs> apply;

        public override void Save()
        {
            base.Save();
            var handler = apply;
            if (handler != null && JsonSettings.Length != 0)
                handler(this, new JsonStringEventArgs(JsonSettings));
        }
    }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo
{
    public enum EVisualizationTypes { Icon, Polyline }

    /// <summary>One look of a visualisation: an icon, or a line's width, colour and style.</summary>
    public class VisualisationElementType
    {
        public string Image { get; set; }
        public int Width { get; set; }
        public Color Color { get; set; }
        public EPolylineStyles Style { get; set; }
    }

    /// <summary>How a device node is drawn on a map: its looks by event name ("" for the default one).</summary>
    public class VisualisationType
    {
        public VisualisationType(string id, EVisualizationTypes type)
        {
            Id = id; Type = type; Elements = new Dictionary<string, VisualisationElementType>();
        }
        public string Id { get; private set; }
        public EVisualizationTypes Type { get; private set; }
        public IDictionary<string, VisualisationElementType> Elements { get; private set; }
    }

    public partial class DeviceNodeType
    {
        public string Icon { get; set; }
        /// <summary>The visualisations of the type and their display names.</summary>
        public IDictionary<VisualisationType, string> Visualisations { get { return _visualisations; } }
        private readonly Dictionary<VisualisationType, string> _visualisations = new Dictionary<VisualisationType, string>();
    }
}
