/*
 * What 044's core reads and sets on detector units: the detector's type (its events and input, kept in the
 * unit's values as the driver described them), the camera stream a detector takes, real-time recognition,
 * which data the detector writes, and the helpers that sort detector types and events. Written from 044's
 * Detector2, EmbeddedDetector2, Detector2ServiceProvider, Camera, CommonVideoComponent and Host.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ConfiguratorInterface;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;

namespace Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo
{
    /// <summary>How an event of a detector runs: data sent all along, or an event that only starts, or starts and ends.</summary>
    public enum EventConfigType { Data, OnePhase, TwoPhase }

    /// <summary>One event a detector type raises.</summary>
    public class EventConfig
    {
        public EventConfig(string name, EventConfigType type, string localizedName) { Name = name; Type = type; LocalizedName = localizedName; }
        public string Name { get; private set; }
        public string EventId { get { return Name; } }
        public EventConfigType Type { get; private set; }
        public string LocalizedName { get; private set; }
    }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.Parser.Terms
{
    public static class DetectorHelpers
    {
        public static bool IsVideoDetector(DetectorType type) { return type != null && string.Equals(type.Input, "video", StringComparison.OrdinalIgnoreCase); }
        public static bool IsAudioDetector(DetectorType type) { return type != null && string.Equals(type.Input, "audio", StringComparison.OrdinalIgnoreCase); }
        /// <summary>An event that happens now and then (not data the detector sends all along).</summary>
        public static bool IsOccasionalEvent(EventConfigType type) { return type != EventConfigType.Data; }
        public static bool IsOnePhaseEvent(EventConfigType type) { return type == EventConfigType.OnePhase; }
        public static bool IsTwoPhaseEvent(EventConfigType type) { return type == EventConfigType.TwoPhase; }
    }
}

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel
{
    using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;

    /// <summary>Makes a new detector of one type on a device's video channel.</summary>
    public class DeviceDetectorFactory : UnitCollectionItemFactory
    {
        public DeviceDetectorFactory(DetectorType type, Func<BaseUnit> create) : base(type.Id, create) { DetectorUnitType = type; }
        public DetectorType DetectorUnitType { get; private set; }
    }

    /// <summary>The kinds of detector that real-time recognition serves, by type name.</summary>
    internal static class DetectorKinds
    {
        internal static bool IsFace(string type) { return type.StartsWith("Face", StringComparison.Ordinal); }
        internal static bool IsLpr(string type) { return type.StartsWith("Lpr", StringComparison.OrdinalIgnoreCase); }
        internal static bool IsNeuroObject(string type) { return type == "NeuroTracker"; }

        /// <summary>The type named in a unit's values, with the events kept as name|type|localized name lines.</summary>
        internal static DetectorType Type(string name, uint maxCount, string input, IEnumerable<EventConfig> events)
        {
            if (name.Length == 0)
                return null;
            var type = new DetectorType(name, maxCount) { Input = input };
            foreach (var e in events)
                type.Events.Add(e);
            return type;
        }

        internal static IList<EventConfig> Events(IEnumerable<string> lines)
        {
            return lines.Select(l => l.Split('|')).Select(f => new EventConfig(f[0],
                f.Length > 1 ? (EventConfigType)Enum.Parse(typeof(EventConfigType), f[1]) : EventConfigType.TwoPhase,
                f.Length > 2 ? f[2] : f[0])).ToList();
        }
    }

    public partial class Detector2BaseUnit
    {
        [Browsable(false)] public IList<EventConfig> Events { get { return DetectorKinds.Events(GetList("Events")); } }
        public string Input { get { return GetValue("Input", "video"); } set { SetValue("Input", value); } }
        public uint MaxCount { get { return GetValue("MaxCount", uint.MaxValue); } set { SetValue("MaxCount", value); } }
        [Browsable(false)] public DetectorType DetectorType { get { return DetectorKinds.Type(DetectorTypeName, MaxCount, Input, Events); } }
    }

    public partial class AVDetectorUnit
    {
        /// <summary>A detector found running on a camera: its unit as the repository holds it, with the state the host
        /// sees (the stream it takes, recognition and the data kept of it) as its starting state.</summary>
        public AVDetectorUnit(IAdminHelper adminHelper, string id, CameraStreamEnum stream, bool streamReadOnly, bool isMultiStream,
            ILicenseRestrictionCheckerInternal checker, TradingHelper tradingHelper, bool isVmdaMetadataEnabled, bool isRealtimeRecognitionEnabled,
            bool isRealtimeExternalRecognitionEnabled, bool isCommonEventsEnabled, RealtimeRecognizerUnit realtimeRecognizer, string camera)
            : this(id, adminHelper, false)
        {
            BeginInit();
            CameraStream = stream;
            CameraStreamReadonly = streamReadOnly;
            ShowCameraStreamProperty = isMultiStream;
            ShouldWriteVmdaData = isVmdaMetadataEnabled;
            EnableRealtimeRecognition = isRealtimeRecognitionEnabled;
            EnableExternalRealtimeRecognition = isRealtimeExternalRecognitionEnabled;
            ShouldWriteMaskData = isCommonEventsEnabled;
            FinishInit();
        }

        /// <summary>A VMDA database keeps this detector's data.</summary>
        [Browsable(false)] public bool ShouldWriteVmdaData { get { return GetValue("ShouldWriteVmdaData", false); } set { SetValue("ShouldWriteVmdaData", value); } }
        /// <summary>An archive keeps this detector's mask.</summary>
        [Browsable(false)] public bool ShouldWriteMaskData { get { return GetValue("ShouldWriteMaskData", false); } set { SetValue("ShouldWriteMaskData", value); } }

        public CameraStreamEnum CameraStream { get { return GetValue("CameraStream", CameraStreamEnum.High); } set { SetValue("CameraStream", value); } }
        /// <summary>The stream may not be chosen (the camera offers no second stream to live view and the detectors).</summary>
        public bool CameraStreamReadonly { get { return GetValue("CameraStreamReadonly", false); } set { SetValue("CameraStreamReadonly", value); } }
        /// <summary>A video detector on a camera with more streams: the stream it takes may be chosen.</summary>
        [Browsable(false)] public bool ShowCameraStreamProperty { get { return GetValue("ShowCameraStreamProperty", false); } set { SetValue("ShowCameraStreamProperty", value); } }
        public bool EnableRealtimeRecognition { get { return GetValue("EnableRealtimeRecognition", false); } set { SetValue("EnableRealtimeRecognition", value); } }
        public bool EnableExternalRealtimeRecognition { get { return GetValue("EnableExternalRealtimeRecognition", false); } set { SetValue("EnableExternalRealtimeRecognition", value); } }
        public bool IsNeuroObjectExtractor { get { return DetectorKinds.IsNeuroObject(DetectorTypeName); } }
        public bool IsRealtimeRecognizeble { get { return IsFaceRecognitionDetector || IsLprDetector || IsNeuroObjectExtractor; } }

        /// <summary>The stream's access point may have changed: the detector takes its source again.</summary>
        public void NotifySubscribersAboutPossibleChangeOfCameraStreamAccessPoint() { Notify("CameraStream"); }
    }

    public partial class DeviceDetectorUnit
    {
        /// <summary>The device the detector runs on.</summary>
        [Browsable(false)] public DeviceUnit NgpApplication { get; internal set; }
        [Browsable(false)] public IList<EventConfig> Events { get { return DetectorKinds.Events(GetList("Events")); } }
        public string Input { get { return GetValue("Input", "video"); } set { SetValue("Input", value); } }
        [Browsable(false)] public DetectorType DetectorType { get { return DetectorKinds.Type(DetectorTypeName, 1, Input, Events); } }
        public bool IsFaceRecognitionDetector { get { return DetectorKinds.IsFace(DetectorTypeName); } }
        public bool IsLprDetector { get { return DetectorKinds.IsLpr(DetectorTypeName); } }
        public bool IsNeuroObjectExtractor { get { return DetectorKinds.IsNeuroObject(DetectorTypeName); } }
        public bool IsRealtimeRecognizeble { get { return IsFaceRecognitionDetector || IsLprDetector || IsNeuroObjectExtractor; } }
        public bool EnableRealtimeRecognition { get { return GetValue("EnableRealtimeRecognition", false); } set { SetValue("EnableRealtimeRecognition", value); } }

        /// <summary>Takes the recognizer's state as the unit's own: neither dirties the unit nor notifies.</summary>
        public void SetEnableRealtimeRecognition(bool enabled)
        {
            BeginInit();
            EnableRealtimeRecognition = enabled;
            FinishInit();
        }

        /// <summary>A VMDA database keeps this detector's data.</summary>
        [Browsable(false)] public bool ShouldWriteVmdaData { get { return GetValue("ShouldWriteVmdaData", false); } set { SetValue("ShouldWriteVmdaData", value); } }
        /// <summary>An archive keeps this detector's mask.</summary>
        [Browsable(false)] public bool ShouldWriteMaskData { get { return GetValue("ShouldWriteMaskData", false); } set { SetValue("ShouldWriteMaskData", value); } }
    }
}
