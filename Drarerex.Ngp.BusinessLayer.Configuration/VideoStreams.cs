/*
 * A video channel's streamings (the streams the device offers, child units kept by name inside the channel's
 * values) and the four uses a channel puts them to: registration (the archive), representation (live view) and
 * the high- and low-resolution raw streams for detectors. Each use names its streaming and is on or off.
 * Written from 044's Camera and IpDeviceServiceProvider and 049's list and update commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel
{
    /// <summary>One stream a video channel offers, known by its name.</summary>
    public class VideoStreaming : DevicePartUnit
    {
        public VideoStreaming(string name) : base(name) { }

        /// <summary>The stream's number on the device.</summary>
        public int StreamId { get { return GetValue("StreamId", 0); } set { SetValue("StreamId", value); } }

        /// <summary>The resolutions the stream offers, "WxH" a line, each under its text.</summary>
        [Browsable(false)]
        public IDictionary<string, Size> SupportedResolutionList
        {
            get
            {
                return GetList("SupportedResolutions").Select(r => r.Split('x')).Where(f => f.Length == 2)
                    .ToDictionary(f => f[0] + "x" + f[1], f => new Size(int.Parse(f[0]), int.Parse(f[1])));
            }
        }
    }

    public partial class VideoChannelUnit
    {
        /// <summary>The uses of a channel's streamings; the number is the use's index in the stream's endpoint name.</summary>
        public enum VideoStreamType { Registration = 0, Representation = 1, HighResAuxRaw = 2, LowResAuxRaw = 3 }

        public enum VideoStreamingEnumerationResult { Continue, Break }

        /// <summary>A use of the channel with the streaming it takes.</summary>
        public class VideoStreamingInfo
        {
            public bool Enabled { get; internal set; }
            public VideoStreaming Stream { get; internal set; }
        }

        [Browsable(false)]
        public IUnitCollection<VideoStreaming> VideoStreamings { get; private set; }

        /// <summary>The names of the channel's streamings (the values the *StreamingName settings take).</summary>
        public string[] VideoStreamingNames { get { return VideoStreamings.Select(s => s.Id).ToArray(); } }

        public VideoStreaming GetVideoStreaming(string name) { return VideoStreamings.Find(name); }

        /// <summary>More than one streaming: live view may take another stream than the archive.</summary>
        public bool IsMultyStreamAvailable { get { return VideoStreamings.Count > 1; } }

        [VariableValueEnum("VideoStreamingNames")]
        public string RegistrationStreamingName { get { return StreamingName(VideoStreamType.Registration); } set { SetValue("RegistrationStreamingName", value); } }
        [VariableValueEnum("VideoStreamingNames")]
        public string RepresentationStreamingName { get { return StreamingName(VideoStreamType.Representation); } set { SetValue("RepresentationStreamingName", value); } }
        [VariableValueEnum("VideoStreamingNames")]
        public string HighResAuxRawStreamingName { get { return StreamingName(VideoStreamType.HighResAuxRaw); } set { SetValue("HighResAuxRawStreamingName", value); } }
        [VariableValueEnum("VideoStreamingNames")]
        public string LowResAuxRawStreamingName { get { return StreamingName(VideoStreamType.LowResAuxRaw); } set { SetValue("LowResAuxRawStreamingName", value); } }

        public bool RegistrationStreamingEnabled { get { return GetValue("RegistrationStreamingEnabled", true); } set { SetValue("RegistrationStreamingEnabled", value); } }
        public bool RepresentationStreamingEnabled { get { return GetValue("RepresentationStreamingEnabled", true); } set { SetValue("RepresentationStreamingEnabled", value); } }
        public bool HighResAuxRawStreamingEnabled { get { return GetValue("HighResAuxRawStreamingEnabled", false); } set { SetValue("HighResAuxRawStreamingEnabled", value); } }
        public bool LowResAuxRawStreamingEnabled { get { return GetValue("LowResAuxRawStreamingEnabled", false); } set { SetValue("LowResAuxRawStreamingEnabled", value); } }

        /// <summary>The settings of the streaming a use takes (null when it names none the channel has).</summary>
        [Browsable(false)] public ISettings RegistrationStreamingExpanded { get { return Expanded(RegistrationStreamingName); } }
        [Browsable(false)] public ISettings RepresentationStreamingExpanded { get { return Expanded(RepresentationStreamingName); } }
        [Browsable(false)] public ISettings HighResAuxRawStreamingExpanded { get { return Expanded(HighResAuxRawStreamingName); } }
        [Browsable(false)] public ISettings LowResAuxRawStreamingExpanded { get { return Expanded(LowResAuxRawStreamingName); } }

        private string StreamingName(VideoStreamType type) { return GetValue<string>(type + "StreamingName", null); }

        private ISettings Expanded(string name)
        {
            var streaming = name == null ? null : GetVideoStreaming(name);
            return streaming == null ? null : new Settings(streaming);
        }

        /// <summary>Calls back with each use that names a streaming of the channel, until the callback says Break.</summary>
        public void EnumerateVideoStreamings(Func<VideoStreamType, VideoStreamingInfo, VideoStreamingEnumerationResult> callback)
        {
            var enabled = new[] { RegistrationStreamingEnabled, RepresentationStreamingEnabled, HighResAuxRawStreamingEnabled, LowResAuxRawStreamingEnabled };
            foreach (VideoStreamType type in Enum.GetValues(typeof(VideoStreamType)))
            {
                var name = StreamingName(type);
                var streaming = name == null ? null : GetVideoStreaming(name);
                if (streaming != null && callback(type, new VideoStreamingInfo { Enabled = enabled[(int)type], Stream = streaming }) == VideoStreamingEnumerationResult.Break)
                    return;
            }
        }
    }
}
