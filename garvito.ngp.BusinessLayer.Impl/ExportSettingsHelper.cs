/*
 * Translates business-layer cameras, archives and export options into the contexts, sources and
 * settings of the MMSS export library. MakeContexts is the entry point. For each camera it builds
 * an MMSource list through MakeExportSources and a settings array through ExtractContextSettings.
 * The ExportContext overload first folds entries for the same camera together with
 * CombineContexts, which joins time ranges through MergeTimelines. MakeCommonSettings maps option
 * keys to Setting values, and MakeDomainSettings adds native BL connection and container settings.
 * Font options are resolved to a file on disk, from the Windows fonts registry key or, under Mono,
 * from fc-list output.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
    using garvito.ngp.BusinessLayer.Archive;
    using garvito.ngp.Common;
    using garvito.ngp.Common.Logging;
    using garvito.ru.MMSS.Export;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Text;
    using System.IO;
    using System.Linq;
    using System.Diagnostics;
    using System.Reflection;
    using System.Globalization;
    using Notification = garvito.ru.Notification;

    internal static partial class ExportSettingsHelper
    {
        /// <summary>
        /// Builds one context per entry of sources, pairing each camera with at most one archive. A
        /// null archive value becomes the empty name, which makes MakeExportSources return live
        /// sources instead of archive ones. Each key is cast to Camera to reach its host domain, so
        /// a key of any other type makes the Host access throw. No track list is passed, so no
        /// SU_Track sources appear in the result.
        /// </summary>
        public static MMContext[] MakeContexts(IDictionary<IVideoComponent, IArchiveDataSource> sources, IDictionary<string, Object> options)
        {
            List<MMContext> result = new List<MMContext>();
            foreach (var pair in sources)
            {
                result.Add(new MMContext(
                    pair.Key.DisplayName,
                    pair.Key.DisplayId,
                    MakeExportSources(pair.Key, pair.Value != null ? pair.Value.Name : "", null),
                    ExtractContextSettings(options, (pair.Key as Camera).Host.Domain)
                    ));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Converts export contexts after CombineContexts has collapsed entries sharing a camera
        /// name, so the result has one context per distinct name. The passed contexts are modified
        /// along the way: their START_TIME and END_TIME tunes are folded into TIMELINE_MASK and
        /// removed.
        /// </summary>
        public static MMContext[] MakeContexts(IList<ExportContext> contexts)
        {
            List<MMContext> result = new List<MMContext>();
            foreach (ExportContext context in CombineContexts(contexts))
            {
                MMSource[] sources;
                // With no archives the camera's live sources are exported. Otherwise all archive
                // names go to the array overload, which emits an access point found in several
                // archives as a single source.
                if (context.Archives == null || context.Archives.Count == 0)
                {
                    sources = MakeExportSources(context.Camera, "", context.Tracks);
                }
                else
                {
                    sources = MakeExportSources(context.Camera, context.Archives.Select(arch => arch.Name).ToArray(), context.Tracks);
                }
                result.Add(new MMContext(
                    context.Camera.DisplayName,
                    context.Camera.DisplayId,
                    sources,
                    ExtractContextSettings(context.Tunes, (context.Camera as Camera).Host.Domain)
                    ));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Single-camera form for one archive. An empty or null name selects live sources, a name
        /// containing DeviceIpint selects an embedded storage of the device, and any other name
        /// selects a server archive. The camera must be a Camera, or the Host access throws.
        /// </summary>
        public static MMContext[] MakeContexts(IVideoComponent camera, string archive, IDictionary<string, Object> options)
        {
            List<MMContext> result = new List<MMContext>();
            result.Add(new MMContext(camera.DisplayName, camera.DisplayId, MakeExportSources(camera, archive, null), ExtractContextSettings(options, (camera as Camera).Host.Domain)));
            return result.ToArray();
        }

        /// <summary>
        /// Single-camera form for several archives. A null or empty array falls back to live
        /// sources, as in the overload above.
        /// </summary>
        public static MMContext[] MakeContexts(IVideoComponent camera, string[] archives, IDictionary<string, Object> options)
        {
            List<MMContext> result = new List<MMContext>();
            result.Add(new MMContext(camera.DisplayName, camera.DisplayId, MakeExportSources(camera, archives, null), ExtractContextSettings(options, (camera as Camera).Host.Domain)));
            return result.ToArray();
        }

        /// <summary>
        /// Returns the union of two sets of time ranges, with intersecting ranges joined through
        /// TimeRange.Merge. If either input is null or empty, the other is returned as it is:
        /// unsorted, not copied, and possibly null. Only the full merge path sorts its result by
        /// Begin.
        /// </summary>
        public static IEnumerable<TimeRange> MergeTimelines(IEnumerable<TimeRange> first, IEnumerable<TimeRange> second)
        {
            if (first == null || first.Count() == 0) return second;

            if (second == null || second.Count() == 0) return first;

            List<TimeRange> result = new List<TimeRange>();

            // left is the working set of ranges already merged, starting as a copy of second.
            List<TimeRange> left = new List<TimeRange>(second);
            // For each range of first, every range in left that intersects the growing current
            // range is folded into it and the others are kept. The merged range is then added, and
            // the kept ranges plus that range become the new left. Example: first holds [1,3] and
            // second holds [2,5] and [7,8]. [1,3] intersects [2,5] and is merged with it, [7,8] is
            // kept, and left becomes [7,8] followed by the merged range.
            foreach (TimeRange leftRange in first)
            {
                TimeRange current = leftRange;
                foreach(TimeRange rightRange in left)
                {
                    if(current.Intersects(rightRange))
                    {
                        current = TimeRange.Merge(rightRange, current);
                    }
                    else
                    {
                        result.Add(rightRange);
                    }
                }
                result.Add(current);
                // Carrying the merged range into left means later ranges of first are also merged
                // with earlier ones when they overlap, not only with ranges from second.
                left.Clear();
                left.AddRange(result);
                result.Clear();
            }

            // Orders by start time only. List.Sort is not stable, so ranges with equal Begin have
            // no defined order between them.
            left.Sort((l, r) => { return (l.Begin < r.Begin ? -1 : (l.Begin > r.Begin ? 1 : 0)); });

            return left;
        }

        /// <summary>
        /// Folds contexts that share a Camera.Name into one and turns every START_TIME and END_TIME
        /// pair into an entry of the TIMELINE_MASK range list, so a camera exported for several
        /// intervals carries all of them. The first context seen for each name is the object kept,
        /// and its Tunes, Archives and the Tunes of the first context are rewritten in place. The
        /// returned list holds one context per distinct name.
        /// </summary>
        public static IList<ExportContext> CombineContexts(IList<ExportContext> contexts)
        {
            Dictionary<string, ExportContext> contextMap = new Dictionary<string, ExportContext>();
            foreach (ExportContext context in contexts)
            {
                if (!contextMap.ContainsKey(context.Camera.Name))
                {
                    // For the first context of a camera, its interval becomes a one-range list.
                    // That list is merged into an existing mask or becomes the mask. Both tunes
                    // must be boxed DateTime values, or the cast throws.
                    if (context.Tunes.ContainsKey("START_TIME") && context.Tunes.ContainsKey("END_TIME"))
                    {
                        List<TimeRange> ranges = new List<TimeRange>();
                        ranges.Add(new TimeRange((DateTime)context.Tunes["START_TIME"], (DateTime)context.Tunes["END_TIME"]));
                        if (context.Tunes.ContainsKey("TIMELINE_MASK"))
                        {
                            context.Tunes["TIMELINE_MASK"] = MergeTimelines(ranges, context.Tunes["TIMELINE_MASK"] as IEnumerable<TimeRange>);
                        }
                        else
                        {
                            context.Tunes.Add("TIMELINE_MASK", ranges);
                        }
                    }

                    // Removed even when only one of the two keys was present, so a lone START_TIME
                    // or END_TIME never reaches the settings.
                    context.Tunes.Remove("START_TIME");
                    context.Tunes.Remove("END_TIME");

                    contextMap.Add(context.Camera.Name, context);
                }
                else
                {
                    // A later context for an already seen camera is merged into the stored one
                    // rather than kept.
                    ExportContext found = contextMap[context.Camera.Name];
                    // The stored mask is saved before the Union below. For a duplicate key the
                    // Union keeps the incoming context's value, so without this copy the earlier
                    // mask would be lost.
                    object foundMask = found.Tunes.ContainsKey("TIMELINE_MASK") ? found.Tunes["TIMELINE_MASK"] : null;
                    // Archives are unioned by name, with the new context's archives first. Null
                    // lists are treated as empty.
                    found.Archives = (context.Archives ?? Enumerable.Empty<IArchiveDataSource>()).Union(found.Archives ?? Enumerable.Empty<IArchiveDataSource>(), new ArchiveSourceComparer()).ToList();
                    // Tunes are unioned by key only, and Union yields the incoming context's pairs
                    // first, so the new value wins for a key present in both. Example: an earlier
                    // FILE_FORMAT of A and a new FILE_FORMAT of B leave B.
                    found.Tunes = (
                        from pair in context.Tunes.Union(found.Tunes, new ExportTuneComparer())
                        select pair
                        ).ToDictionary(pair => pair.Key, pair => pair.Value);
                    // If the new context brought a mask, it is merged with the saved earlier mask.
                    // Otherwise its START_TIME and END_TIME, which the Union has just copied into
                    // found.Tunes, become a range merged into the mask already present.
                    if (context.Tunes.ContainsKey("TIMELINE_MASK"))
                    {
                        if (foundMask != null)
                        {
                            found.Tunes["TIMELINE_MASK"] = MergeTimelines(context.Tunes["TIMELINE_MASK"] as IEnumerable<TimeRange>, foundMask as IEnumerable<TimeRange>);
                        }
                        else
                        {
                            found.Tunes["TIMELINE_MASK"] = context.Tunes["TIMELINE_MASK"];
                        }
                    }
                    else if (context.Tunes.ContainsKey("START_TIME") && context.Tunes.ContainsKey("END_TIME"))
                    {
                        List<TimeRange> ranges = new List<TimeRange>();
                        ranges.Add(new TimeRange((DateTime)context.Tunes["START_TIME"], (DateTime)context.Tunes["END_TIME"]));
                        if (found.Tunes.ContainsKey("TIMELINE_MASK"))
                        {
                            found.Tunes["TIMELINE_MASK"] = MergeTimelines(ranges, found.Tunes["TIMELINE_MASK"] as IEnumerable<TimeRange>);
                        }
                        else
                        {
                            found.Tunes.Add("TIMELINE_MASK", ranges);
                        }
                    }
                    // The Union may have reintroduced these keys from the new context, so they are
                    // stripped again.
                    found.Tunes.Remove("START_TIME");
                    found.Tunes.Remove("END_TIME");

                    contextMap[context.Camera.Name] = found;
                }
            }
            return contextMap.Values.ToArray();
        }

        /// <summary>
        /// Builds the settings shared by all contexts from options. When a domain is given, its
        /// native BL and container settings are appended after the option settings.
        /// </summary>
        public static garvito.ru.MMSS.Export.Setting[] ExtractCommonSettings(IDictionary<string, Object> options, IDomain domain)
        {
            List<Setting> result = MakeCommonSettings(options);
            if (domain != null)
            {
                result.AddRange(MakeDomainSettings(domain));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Produces two settings: native BL connection info and the root object's handle. Throws
        /// ApplicationException when domain is not the concrete Domain class or when the root has
        /// no native BL auth token.
        /// </summary>
        public static Setting[] MakeDomainSettings(IDomain domain)
        {
            List<Setting> result = new List<Setting>();
            Domain low = domain as Domain;
            if (low == null)
            {
                throw new ApplicationException("wrong domain ojbect");
            }
            // берем параметры native BL
            string endpoints = domain.HostStatuses.FirstOrDefault(s => s.Host == domain.SponsorNode.Name).NativeBLEndpoints;
            // Endpoints are taken from the sponsor node's host status first, then from the root's
            // native BL connection info. Failing both, loopback is used with the port from
            // NGP_NATIVE_BL_PORT, or 20109 when that variable is unset.
            if (string.IsNullOrEmpty(endpoints))
            {
                endpoints = low.Root.GetNativeBlConnectionInfo().Endpoints;
            }
            if (string.IsNullOrEmpty(endpoints))
            {
                endpoints = "127.0.0.1:" + (Environment.GetEnvironmentVariable("NGP_NATIVE_BL_PORT") ?? "20109");
            }
            Log.Info("NativeBL endpoints: {0}", endpoints);

            string token = low.Root.NativeBLAuthToken;
            // Unlike the endpoints, the token has no fallback, so an empty token stops the export
            // here.
            if (string.IsNullOrEmpty(token))
            {
                throw new ApplicationException("no native bl authtoken");
            }
            Setting nativeBL = new Setting();
            // Only endpoints and token are filled; the two trailing fields are passed empty.
            nativeBL.SetNativeBL(new SNativeBLInfo(endpoints, token, string.Empty, string.Empty));
            result.Add(nativeBL);

            Setting domainSetting = new Setting();
            // The container setting carries the native handle of the CORBA root as a 64-bit
            // integer.
            domainSetting.SetContainer(low.Root.CorbaRoot.Handle.ToInt64());
            result.Add(domainSetting);

            return result.ToArray();
        }

        /// <summary>
        /// Maps each recognised option key to one Setting. Unknown keys match no case, so their
        /// Setting is created and then dropped. Null values are logged as warnings and skipped.
        /// Values are unboxed with direct casts, so each must be boxed as exactly the type its case
        /// expects, for example int for VIDEO_QUALITY or float for WATERMARK_OPACITY, or an
        /// InvalidCastException is thrown. Only MAX_FILE_SIZE goes through Convert and accepts any
        /// convertible number.
        /// </summary>
        public static List<Setting> MakeCommonSettings(IDictionary<string, Object> options)
        {
            List<Setting> result = new List<Setting>();
            foreach (var pair in options)
            {
                if (pair.Value == null)
                {
                    Log.Warn("NULL value for parameter: {0}", pair.Key);
                    continue;
                }
                Setting setting = new Setting();
                switch (pair.Key)
                {
                    case "FILE_FORMAT":
                        setting.SetFileFormat((EOutputFormat)pair.Value);
                        result.Add(setting);
                        break;
                    case "MAX_FILE_SIZE":
                        setting.SetMaxFileSize(Convert.ToInt64(pair.Value));
                        result.Add(setting);
                        break;
                    case "VIDEO_QUALITY":
                        // Quality is inverted into a compression level: quality 1 becomes 5, 3
                        // stays 3 and 5 becomes 1.
                        setting.SetVideoCompression(6 - ((int)pair.Value));
                        result.Add(setting);
                        break;
                    case "START_TIME":
                        // DateTime values are passed on as strings produced by
                        // Utils.ToPosixString, as are END_TIME and the timeline ranges below.
                        setting.SetStartTime(Utils.ToPosixString((DateTime)pair.Value));
                        result.Add(setting);
                        break;
                    case "END_TIME":
                        setting.SetEndTime(Utils.ToPosixString((DateTime)pair.Value));
                        result.Add(setting);
                        break;
                    case "VIDEO_CODEC":
                        // The codec name is lowercased, so H264 and h264 give the same setting.
                        setting.SetVideoCodec(((String)pair.Value).ToLower());
                        result.Add(setting);
                        break;
                    case "FRAME_FREQUENCY":
                        setting.SetFrameFrequency((EFrameFrequency)pair.Value);
                        result.Add(setting);
                        break;
                    case "COMMENT_PLACE":
                        RectangleF commentPlace = (RectangleF)pair.Value;
                        // ViewArea receives the rectangle's edges rather than its size. A
                        // RectangleF at (0.1, 0.2) sized 0.3 by 0.4 gives left 0.1, top 0.2, right
                        // 0.4 and bottom 0.6.
                        setting.SetCommentPlace(new ViewArea(commentPlace.Left, commentPlace.Top, commentPlace.Right, commentPlace.Bottom));
                        result.Add(setting);
                        break;
                    case "SNAPSHOT_PLACE":
                        RectangleF snapshotPlace = (RectangleF)pair.Value;
                        setting.SetSnapshotPlace(new ViewArea(snapshotPlace.Left, snapshotPlace.Top, snapshotPlace.Right, snapshotPlace.Bottom));
                        result.Add(setting);
                        break;
                    case "TIMESTAMP_PLACE":
                        RectangleF timestampPlace = (RectangleF)pair.Value;
                        setting.SetTimestampPlace(new ViewArea(timestampPlace.Left, timestampPlace.Top, timestampPlace.Right, timestampPlace.Bottom));
                        result.Add(setting);
                        break;
                    case "TEXT_PLACE":
                        RectangleF textPlace = (RectangleF)pair.Value;
                        setting.SetTextPlace(new ViewArea(textPlace.Left, textPlace.Top, textPlace.Right, textPlace.Bottom));
                        result.Add(setting);
                        break;
                    case "FILE_NAME":
                        setting.SetFileName((string)pair.Value);
                        result.Add(setting);
                        break;
                    case "USER_NAME":
                        setting.SetUserName((string)pair.Value);
                        result.Add(setting);
                        break;
                    case "USER_PASSWORD":
                        setting.SetUserPassword((String)pair.Value);
                        result.Add(setting);
                        break;
                    case "COMMENT":
                        setting.SetComment((String)pair.Value);
                        result.Add(setting);
                        break;
                    case "TIMESTAMP_FORMAT":
                        setting.SetTimestampFormat((String)pair.Value);
                        result.Add(setting);
                        break;
                    case "BACKGROUND_IMAGE":
                        setting.SetBackgroundImage((String)pair.Value);
                        result.Add(setting);
                        break;
                    case "FONT":
                        // The Mono.Runtime type exists only when running under Mono. Its presence
                        // selects the fc-list lookup; otherwise the Windows registry lookup is
                        // used.
                        setting.SetFont(Type.GetType("Mono.Runtime") == null ? MakeFontInfo((Font)pair.Value) : MakeLinuxFontInfo((Font)pair.Value));
                        result.Add(setting);
                        break;
                    case "TEXT_COLOR":
                        Color textColor = (Color)pair.Value;
                        // Each 0 to 255 channel is scaled to the 0 to 1 range by multiplying with
                        // 1/255: 255 gives 1.0, 128 gives about 0.502 and 0 gives 0. TRACK_COLOR
                        // below uses the same scaling.
                        setting.SetTextColor(new ColorInfo(((float)textColor.R) * ((float)(1.0 / 255.0)), ((float)textColor.G) * ((float)(1.0 / 255.0)), ((float)textColor.B) * ((float)(1.0 / 255.0)), ((float)textColor.A) * ((float)(1.0 / 255.0))));
                        result.Add(setting);
                        break;
                    case "TRACK_COLOR":
                        Color trackColor = (Color)pair.Value;
                        setting.SetTrackColor(new ColorInfo(((float)trackColor.R) * ((float)(1.0 / 255.0)), ((float)trackColor.G) * ((float)(1.0 / 255.0)), ((float)trackColor.B) * ((float)(1.0 / 255.0)), ((float)trackColor.A) * ((float)(1.0 / 255.0))));
                        result.Add(setting);
                        break;
                    case "PDF_LAYOUT":
                        setting.SetPdfLayout((EPdfLayout)pair.Value);
                        result.Add(setting);
                        break;
                    case "BURN_SUBTITLE":
                        setting.SetBurnSubtitle((Boolean)pair.Value);
                        result.Add(setting);
                        break;
                    case "PASSWORD":
                        // The raw byte array is wrapped in a Notification.Guid before being passed
                        // on.
                        setting.SetPassword(new Notification.Guid((byte[])pair.Value));
                        result.Add(setting);
                        break;
                    case "WATERMARK_IMAGE":
                        setting.SetWatermarkImage((String)pair.Value);
                        result.Add(setting);
                        break;
                    case "WATERMARK_PLACE":
                        RectangleF watermarkPlace = (RectangleF)pair.Value;
                        setting.SetWatermarkPlace(new ViewArea(watermarkPlace.Left, watermarkPlace.Top, watermarkPlace.Right, watermarkPlace.Bottom));
                        result.Add(setting);
                        break;
                    case "WATERMARK_OPACITY":
                        setting.SetWatermarkOpacity((Single)pair.Value);
                        result.Add(setting);
                        break;
                    case "APPLY_MASK":
                        setting.SetApplyMask((Boolean)pair.Value);
                        result.Add(setting);
                        break;
                    case "INVERT_MASK":
                        setting.SetInvertMask((Boolean)pair.Value);
                        result.Add(setting);
                        break;
                    case "TIMELINE_MASK":
                        List<Notification.TimeRange> timelines = new List<Notification.TimeRange>();
                        // Each range becomes a pair of Notification.DateTime values built from the
                        // posix strings of its Begin and End.
                        foreach (TimeRange timeline in (IEnumerable<TimeRange>)pair.Value)
                        {
                            timelines.Add(new Notification.TimeRange(
                                new Notification.DateTime(Utils.ToPosixString(timeline.Begin)), 
                                new Notification.DateTime(Utils.ToPosixString(timeline.End))));
                        }
                        // An empty range list adds no setting at all, so the export sees no
                        // timeline rather than an empty one.
                        if (timelines.Count > 0)
                        {
                            setting.SetTimeline(timelines.ToArray());
                            result.Add(setting);
                        }
                        break;
                    case "TIMELAPSE_INFO":
                        // Copies Fps and Speed from the business-layer structure into the export
                        // library's own STimelapseInfo.
                        ExportSettings.STimelapseInfo timelapse = (ExportSettings.STimelapseInfo)pair.Value;
                        setting.SetTimelapse(new STimelapseInfo(timelapse.Fps, timelapse.Speed));
                        result.Add(setting);
                        break;
                    case "TIMEZONE_OFFSET":
                        setting.SetTimezone((Int32)pair.Value);
                        result.Add(setting);
                        break;
                    case "MASK_DETECTOR":
                        // The value must parse as an ObjectName, and only its
                        // FederalApplicationName is handed on.
                        setting.SetMaskDetector(ObjectName.Parse((String)pair.Value).FederalApplicationName);
                        result.Add(setting);
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Depth-first search for a detector by exact name. Each detector is checked before its
        /// children, and the first match ends the search. A null provider, or a tree without the
        /// name, yields null.
        /// </summary>
        private static IDetector2 FindDetectorRecursively(string name, ITypedServiceProvider<IDetector2> detectors)
        {
            IDetector2 result = null;
            if (detectors != null)
            {
                foreach (IDetector2 detector in detectors)
                {
                    if (detector.Name == name)
                    {
                        result = detector;
                    }
                    else
                    {
                        // On a mismatch the nested search either finds the detector or resets
                        // result to null, so a failed branch leaves no stale value.
                        result = FindDetectorRecursively(name, detector.Detectors);
                    }
                    if (result != null)
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Lists the sources to export for one camera from one place. An empty name means live
        /// sources. A name containing DeviceIpint means an embedded storage of the IP device. Any
        /// other name means a server archive bound to the camera. The detector lookups go through
        /// camera cast to Camera, so a camera of another type fails there.
        /// </summary>
        private static MMSource[] MakeExportSources(IVideoComponent camera, string archive, IList<IVmdaSource> tracks)
        {
            List<MMSource> result = new List<MMSource>();
            Camera device = camera as Camera;
            if (string.IsNullOrEmpty(archive))
            {
                // Live export takes the default video channel, every microphone and every text
                // event stream. All are marked SU_Video with an empty archive name.
                result.Add(new MMSource(camera.DefaultVideoChannel.ChannelAccessPoint, "", ESourceUsage.SU_Video));
                foreach (IMicrophone mic in camera.Equipment.Microphones)
                {
                    result.Add(new MMSource(mic.Name, "", ESourceUsage.SU_Video));
                }
                foreach (ITextEventSource tes in camera.Equipment.TextEventSources)
                {
                    foreach (ITextSource ts in tes.Streams)
                    {
                        result.Add(new MMSource(ts.LiveAddress, "", ESourceUsage.SU_Video));
                    }
                }
                // A mask source is included only when its parent detector, found in the device's
                // detector tree, is one of the three masking types. Masks whose detector cannot be
                // found are skipped.
                foreach (IVmdaSource mask in camera.MaskSources)
                {
                    IDetector2 detector = FindDetectorRecursively(mask.ParentDetector, device.Detectors);
                    if (detector != null)
                    {
                        if (detector.TypeName == "BlurSegmentsDetector" || detector.TypeName == "FaceMaskingDetector" || detector.TypeName == "PoseMaskingDetector")
                        {
                            result.Add(new MMSource(mask.LiveAddress, "", ESourceUsage.SU_MaskSource));
                        }
                    }
                }
                // Of the VMDA sources, only those from a TvaFaceDetector are taken, and they are
                // marked SU_MaskSource like the masks.
                foreach (IVmdaSource vmda in camera.VmdaSources)
                {
                    IDetector2 detector = FindDetectorRecursively(vmda.ParentDetector, device.Detectors);
                    if (detector != null)
                    {
                        if (detector.TypeName == "TvaFaceDetector")
                        {
                            result.Add(new MMSource(vmda.LiveAddress, "", ESourceUsage.SU_MaskSource));
                        }
                    }
                }
                // Tracks supplied by the caller are appended last with SU_Track usage.
                if (tracks != null)
                {
                    foreach (IVmdaSource track in tracks)
                    {
                        result.Add(new MMSource(track.LiveAddress, "", ESourceUsage.SU_Track));
                    }
                }
            }
            else if (archive.Contains("DeviceIpint"))
            {
                // For an embedded storage, the device must have storages, and the archive must
                // match a storage by exact name and be activated. If none matches, the result
                // stays empty.
                if (device != null && device.IpDevice.Equipment.EmbeddedStorages != null && device.IpDevice.Equipment.EmbeddedStorages.Count != 0)
                {
                    EmbeddedStorage embeddedArchive = device.IpDevice.Equipment.EmbeddedStorages.FirstOrDefault(es => es.Name == archive && es.IsActivated) as EmbeddedStorage;
                    if (embeddedArchive != null)
                    {
                        // The storage is asked for the sources of the channel named like the
                        // camera, each exported as video from this archive.
                        foreach (string source in embeddedArchive.GetSourcesForChannel(camera.Name))
                        {
                            result.Add(new MMSource(source, archive, ESourceUsage.SU_Video));
                        }
                    }
                }
            }
            else
            {
                // A server archive is looked up by exact name among the camera's archives. An
                // unknown name yields an empty array, without the tracks either.
                IArchive arch = camera.Archives.FirstOrDefault(a => a.Name == archive);
                if (arch != null)
                {
                    IArchiveBinding binding = arch.GetBinding<IArchiveBinding>(camera.Name);
                    foreach (string ap in binding.AccessPoints)
                    {
                        // Access points are classified by substring in this order, so one whose
                        // name contains both video and mask counts as video. Access points
                        // matching none of the substrings are not exported.
                        if (ap.Contains("video") || ap.Contains("audio") || ap.Contains("textEvent"))
                        {
                            result.Add(new MMSource(ap, archive, ESourceUsage.SU_Video));
                        }
                        else if (ap.Contains("mask"))
                        {
                            // An archived mask access point may differ from the live address. In
                            // that case the binding's origin access point is used to find the live
                            // mask source and its detector.
                            IVmdaSource mask = camera.MaskSources.FirstOrDefault(m => m.LiveAddress == ap);
                            if (mask == null)
                            {
                                string origin = binding.GetOriginAccessPoint(ap);
                                if (!string.IsNullOrEmpty(origin))
                                {
                                    mask = camera.MaskSources.FirstOrDefault(m => m.LiveAddress == origin);
                                }
                            }
                            if (mask != null)
                            {
                                IDetector2 detector = FindDetectorRecursively(mask.ParentDetector, device.Detectors);
                                if (detector != null)
                                {
                                    if (detector.TypeName == "BlurSegmentsDetector" || detector.TypeName == "FaceMaskingDetector" || detector.TypeName == "PoseMaskingDetector")
                                    {
                                        result.Add(new MMSource(ap, archive, ESourceUsage.SU_MaskSource));
                                    }
                                }
                            }
                        }
                        else if (ap.Contains("vmda"))
                        {
                            // VMDA access points go through the same live-address and origin
                            // lookup, and only TvaFaceDetector output is kept.
                            IVmdaSource vmda = camera.VmdaSources.FirstOrDefault(m => m.LiveAddress == ap);
                            if (vmda == null)
                            {
                                string origin = binding.GetOriginAccessPoint(ap);
                                if (!string.IsNullOrEmpty(origin))
                                {
                                    vmda = camera.VmdaSources.FirstOrDefault(m => m.LiveAddress == origin);
                                }
                            }
                            if (vmda != null)
                            {
                                IDetector2 detector = FindDetectorRecursively(vmda.ParentDetector, device.Detectors);
                                if (detector != null)
                                {
                                    if (detector.TypeName == "TvaFaceDetector")
                                    {
                                        result.Add(new MMSource(ap, archive, ESourceUsage.SU_MaskSource));
                                    }
                                }
                            }
                        }
                    }
                    // Tracks are exported from this archive as well, with the archive name
                    // attached.
                    if (tracks != null)
                    {
                        foreach (IVmdaSource track in tracks)
                        {
                            result.Add(new MMSource(track.LiveAddress, archive, ESourceUsage.SU_Track));
                        }
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Applies the same classification as the single-archive overload to every archive, but
        /// emits each access point once, carrying the names of all archives that hold it joined by
        /// @. Example: video0 found in archives A and B becomes one source with archive A@B. The
        /// usage kept is the one from the first archive that contributed the point. Null or empty
        /// names are skipped, and a null or empty array falls back to live sources.
        /// </summary>
        private static MMSource[] MakeExportSources(IVideoComponent camera, string[] archives, IList<IVmdaSource> tracks)
        {
            if (archives == null || archives.Length == 0)
            {
                return MakeExportSources(camera, "", tracks);
            }
            Camera device = camera as Camera;
            List<MMSource> sources = new List<MMSource>();
            // Both maps are keyed by access point and filled together. usageMap therefore holds
            // every key of accessPointMap, which the final loop relies on when it indexes it.
            Dictionary<string, string> accessPointMap = new Dictionary<string, string>();
            Dictionary<string, ESourceUsage> usageMap = new Dictionary<string, ESourceUsage>();
            foreach (string archive in archives)
            {
                // Empty entries are skipped rather than treated as the live case.
                if (string.IsNullOrEmpty(archive)) continue;
                if (archive.Contains("DeviceIpint"))
                {
                    if (device != null && device.IpDevice.Equipment.EmbeddedStorages != null && device.IpDevice.Equipment.EmbeddedStorages.Count != 0)
                    {
                        EmbeddedStorage embeddedArchive = device.IpDevice.Equipment.EmbeddedStorages.FirstOrDefault(es => es.Name == archive && es.IsActivated) as EmbeddedStorage;
                        if (embeddedArchive != null)
                        {
                            foreach (string source in embeddedArchive.GetSourcesForChannel(camera.Name))
                            {
                                if (accessPointMap.ContainsKey(source))
                                {
                                    // A repeat occurrence only appends the archive name; the usage
                                    // recorded for the first occurrence is left unchanged.
                                    accessPointMap[source] = accessPointMap[source] + "@" + archive;
                                }
                                else
                                {
                                    accessPointMap.Add(source, archive);
                                    usageMap.Add(source, ESourceUsage.SU_Video);
                                }
                            }
                        }
                    }
                }
                else
                {
                    IArchive arch = camera.Archives.FirstOrDefault(a => a.Name == archive);
                    if (arch != null)
                    {
                        IArchiveBinding binding = arch.GetBinding<IArchiveBinding>(camera.Name);
                        foreach (string ap in binding.AccessPoints)
                        {
                            if (ap.Contains("video") || ap.Contains("audio") || ap.Contains("textEvent"))
                            {
                                if (accessPointMap.ContainsKey(ap))
                                {
                                    accessPointMap[ap] = accessPointMap[ap] + "@" + archive;
                                }
                                else
                                {
                                    accessPointMap.Add(ap, archive);
                                    usageMap.Add(ap, ESourceUsage.SU_Video);
                                }
                            }
                            else if (ap.Contains("mask"))
                            {
                                IVmdaSource mask = camera.MaskSources.FirstOrDefault(m => m.LiveAddress == ap);
                                if (mask == null)
                                {
                                    string origin = binding.GetOriginAccessPoint(ap);
                                    if (!string.IsNullOrEmpty(origin))
                                    {
                                        mask = camera.MaskSources.FirstOrDefault(m => m.LiveAddress == origin);
                                    }
                                }
                                if (mask != null)
                                {
                                    IDetector2 detector = FindDetectorRecursively(mask.ParentDetector, device.Detectors);
                                    if (detector != null)
                                    {
                                        if (detector.TypeName == "BlurSegmentsDetector" || detector.TypeName == "FaceMaskingDetector" || detector.TypeName == "PoseMaskingDetector")
                                        {
                                            if (accessPointMap.ContainsKey(ap))
                                            {
                                                accessPointMap[ap] = accessPointMap[ap] + "@" + archive;
                                            }
                                            else
                                            {
                                                accessPointMap.Add(ap, archive);
                                                usageMap.Add(ap, ESourceUsage.SU_MaskSource);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (ap.Contains("vmda"))
                            {
                                IVmdaSource vmda = camera.VmdaSources.FirstOrDefault(m => m.LiveAddress == ap);
                                if (vmda == null)
                                {
                                    string origin = binding.GetOriginAccessPoint(ap);
                                    if (!string.IsNullOrEmpty(origin))
                                    {
                                        vmda = camera.VmdaSources.FirstOrDefault(m => m.LiveAddress == origin);
                                    }
                                }
                                if (vmda != null)
                                {
                                    IDetector2 detector = FindDetectorRecursively(vmda.ParentDetector, device.Detectors);
                                    if (detector != null)
                                    {
                                        if (detector.TypeName == "TvaFaceDetector")
                                        {
                                            if (accessPointMap.ContainsKey(ap))
                                            {
                                                accessPointMap[ap] = accessPointMap[ap] + "@" + archive;
                                            }
                                            else
                                            {
                                                accessPointMap.Add(ap, archive);
                                                usageMap.Add(ap, ESourceUsage.SU_MaskSource);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Tracks are added once per archive that was found, so with archives A and
                        // B both present a track gets the archive list A@B.
                        if (tracks != null)
                        {
                            foreach (IVmdaSource track in tracks)
                            {
                                if (accessPointMap.ContainsKey(track.LiveAddress))
                                {
                                    accessPointMap[track.LiveAddress] = accessPointMap[track.LiveAddress] + "@" + archive;
                                }
                                else
                                {
                                    accessPointMap.Add(track.LiveAddress, archive);
                                    usageMap.Add(track.LiveAddress, ESourceUsage.SU_Track);
                                }
                            }
                        }
                    }
                }
            }
            // Sources come out in the dictionary's enumeration order, one per distinct access
            // point.
            foreach (var pair in accessPointMap)
            {
                sources.Add(new MMSource(pair.Key, pair.Value, usageMap[pair.Key]));
            }

            return sources.ToArray();
        }

        /// <summary>
        /// Converts each polygon of points into a Vertex array, one inner array per polygon, in the
        /// given order. It also logs the polygons as warning-level text, so two polygons give a
        /// line such as Mask space: [(1 2) (3 4)] [(5 6)]. Coordinates are formatted with the
        /// current culture.
        /// </summary>
        private static Vertex[][] MakeMaskSpace(IEnumerable<PointF[]> poligons)
        {
            string ss = "Mask space: ";
            List<PointF[]> list = new List<PointF[]>(poligons);
            Vertex[][] result = new Vertex[list.Count][];
            for (int i = 0; i < list.Count; i++)
            {
                if (i != 0)
                {
                    ss += " ";
                }
                
                ss += "[";
                
                result[i] = new Vertex[list[i].Length];
                for (int j = 0; j < list[i].Length; j++)
                {
                    if (j != 0)
                    {
                        ss += " ";
                    }
                    ss += string.Format("({0} {1})", list[i][j].X, list[i][j].Y);
                    result[i][j] = new Vertex(list[i][j].X, list[i][j].Y);
                }

                ss += "]";
            }
            Log.Warn(ss);
            return result;
        }

        /// <summary>
        /// Opened once when the class is initialised and read by MakeFontInfo. Its value names are
        /// matched against family names and its values are file names combined with the Fonts
        /// folder.
        /// </summary>
        static Microsoft.Win32.RegistryKey FONTS_REG_KEY = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion\\Fonts");
        
        /// <summary>
        /// Finds a font file for font by parsing fc-list output. Size and style are copied from the
        /// font, Index always stays 0, and Face and Path are set at the end from the chosen line or
        /// the fallback.
        /// </summary>
        private static FontInfo MakeLinuxFontInfo(Font font) 
        {
            FontInfo result;
            result.Face = "";
            result.Path = "";
            result.Index = 0;

            result.Size = font.Size;
            result.Style = (int)font.Style;

            // search in fc-list

            ProcessStartInfo boardNameInfo = new ProcessStartInfo();
            boardNameInfo .WindowStyle = ProcessWindowStyle.Normal;
            boardNameInfo .UseShellExecute = false;
            boardNameInfo .RedirectStandardOutput = true;
            boardNameInfo .FileName = "fc-list";
            boardNameInfo .Arguments = "";
            boardNameInfo .Verb = "";
            // fc-list runs without arguments. Its whole output is read before waiting for exit, so
            // a long listing cannot stall on a full output pipe.
            Process s = Process.Start(boardNameInfo );
            string output = s.StandardOutput.ReadToEnd();
            s.WaitForExit();
            s.Dispose();
            string match = null;
            string me = null;
            
            // Used when no listed font's family names include font.Name: a fixed face name and a
            // font file placed beside the entry assembly.
            string fallbackface = "hooge 05_55 Cyr2";
            string fallbackpath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "/PTC55F.ttf";

            string[] lines = output.Split('\n');
            foreach (string line in lines)
            {
                // Each line is split on colons into file path, comma-separated family names and
                // style text. Lines with fewer than three parts, or whose path does not exist, are
                // ignored.
                string[] parts = line.Split(':');

                if (parts.Length >= 3 && File.Exists(parts[0]))
                {
                    string[] names =
                        Array.ConvertAll(parts[1].Split(','), s1 => s1.Trim());

                    if (Array.IndexOf(names, font.Name) < 0)
                        continue;

                    string style = parts[2].ToLower();
                    bool rm = true;

                    // rm stays true only when the style text fits the request. Regular needs
                    // regular, normal, standard or book. Bold needs bold, and italic needs italic
                    // or oblique, so bold italic needs both.
                    if (!font.Bold && !font.Italic)
                    {
                        rm &= style.Contains("regular") ||
                              style.Contains("normal") ||
                              style.Contains("standard") ||
                              style.Contains("book");
                    }

                    if (font.Bold)
                    {
                        rm &= style.Contains("bold");
                    }

                    if (font.Italic)
                    {
                        rm &= style.Contains("italic") ||
                              style.Contains("oblique");
                    }

                    // Among lines naming the family, a style-matching one replaces the choice only
                    // when its style text is shorter than the current choice, so bold beats bold
                    // condensed. The fallback moves to every name-matching line while no choice
                    // exists. So, with no style match, the last line naming the family supplies
                    // the file.
                    if (match == null || match.Length > style.Length)
                    {
                        if (rm)
                        {
                            me = parts [0];
                            match = style;
                        }
                        fallbackface = font.Name;
                        fallbackpath = parts[0];
                    }
                }
            }
            // With a style match, the face is font.Name and the matched file is used. Otherwise
            // the fallback face and path are used.
            result.Face = (me != null) ? font.Name : fallbackface;
            result.Path = (me != null) ? me : fallbackpath;

            return result;
        }

        /// <summary>
        /// Windows lookup through the fonts registry key. It starts from Arial in the Fonts folder,
        /// which is returned unchanged when no registry entry yields a matching family.
        /// </summary>
        private static FontInfo MakeFontInfo(Font font)
        {
            string FONTS = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);

            FontInfo result;

            result.Path = Path.Combine(FONTS, "arial.ttf");
            result.Face = "Arial";
            result.Index = 0;

            result.Size = font.Size;
            result.Style = (int)font.Style;

            // XOR with 0x0F flips the four FontStyle bits Bold, Italic, Underline and Strikeout.
            // Bold (1) gives 14, and Regular (0) gives 15.
            FontStyle subStyle = (FontStyle)( ( (byte)font.Style ^ 0x0F ) );

            // Family names are compared in their en-US form on both sides, so the result does not
            // depend on the current culture.
            int iLCID = new CultureInfo("en-US").LCID;

            foreach (string name in FONTS_REG_KEY.GetValueNames())
            {
                // Only value names that contain the family name and the (TrueType) marker are
                // considered. The file is loaded into a private collection to inspect its
                // families.
                if (name.Contains(font.FontFamily.GetName(iLCID)) && name.Contains("(TrueType)"))
                {
                    string fileName = (string)FONTS_REG_KEY.GetValue(name);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        string path = Path.Combine(FONTS, fileName);
                        if (File.Exists(path))
                        {
                            using (PrivateFontCollection fonts = new PrivateFontCollection())
                            {
                                fonts.AddFontFile(path);
                                for (int i = 0; i < fonts.Families.Length; ++i)
                                {
                                    // A family qualifies when its en-US name equals the requested
                                    // one and it offers the requested style. Its file, face and
                                    // index within the collection are recorded. The search returns
                                    // at once if that family lacks subStyle; otherwise later
                                    // entries may overwrite the record, and the last qualifying
                                    // one is returned.
                                    if (fonts.Families[i].GetName(iLCID) == font.FontFamily.GetName(iLCID) && fonts.Families[i].IsStyleAvailable(font.Style))
                                    {
                                        result.Path = path;
                                        result.Face = font.Name;
                                        result.Index = i;
                                        if (!fonts.Families[i].IsStyleAvailable(subStyle))
                                        {
                                            return result;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Lets Union treat archive sources with the same Name as one, keeping the first seen.
        /// </summary>
        private class ArchiveSourceComparer : IEqualityComparer<IArchiveDataSource>
        {
            #region IEqualityComparer<IArchiveDataSource> Members

            public bool Equals(IArchiveDataSource lhs, IArchiveDataSource rhs)
            {
                return lhs.Name == rhs.Name;
            }

            public int GetHashCode(IArchiveDataSource obj)
            {
                return obj.Name.GetHashCode();
            }

            #endregion
        }

        /// <summary>
        /// Compares tune pairs by key only, so Union keeps the first pair for a key whatever the
        /// values are.
        /// </summary>
        private class ExportTuneComparer : IEqualityComparer<KeyValuePair<string, object>>
        {
            #region IEqualityComparer<KeyValuePair<string, object>> Members

            public bool Equals(KeyValuePair<string, object> lhs, KeyValuePair<string, object> rhs)
            {
                return lhs.Key == rhs.Key;
            }

            public int GetHashCode(KeyValuePair<string, object> obj)
            {
                return obj.Key.GetHashCode();
            }

            #endregion
        }
    }
}
