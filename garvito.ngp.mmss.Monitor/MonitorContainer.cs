/*
 * Wraps a native monitor container from MMClient.dll around a Windows Forms control's window and
 * turns the strings the native side returns into CORBA object references. Construction does three
 * things: it creates the native container, resolves the monitor reference and sets up three
 * rendering-result collections. After that, a timer on the control's thread (and a private window
 * message, where the native side posts one) drives Render, which asks the native side to fill those
 * collections and then records timestamps for each viewport. Export,
 * time-compression, merge and track-history calls all use the same native container pointer.
 * Dispose removes the window hook and the native container, and shuts the native library down when
 * the static instance count reaches zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections;
using omg.org.CORBA;
using garvito.ru.MMSS;
using garvito.ru.MMSS.CommonR;
using garvito.ru.MMSS.MonitorR;
using garvito.ru.MMSS.EndpointR;

using garvito.ru.MMSS.Export;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.mmss.Monitor
{
    /// <summary>
    /// Instances share a static count of live containers, and only the last one disposed shuts the
    /// native library down.
    /// </summary>
    public class MonitorContainer : IMonitorContainer
    {
        #region Container initialization code

        // Dlls
        const string MMClient_dll = "MMClient.dll";
        const string MMExport_dll = "MMExport.dll";

        // Monitor container's count
        static int g_monitorContainerCount = 0;

        // ORB Root container
        garvito.ngp.Common.ICorbaRoot _corbaRoot;

        /**
         * The Monitor interface.
         */
        garvito.ru.MMSS.MonitorR.Monitor _monitor;
        /// <summary>
        /// Null when the container was built without a control; otherwise it forwards the paint
        /// message to Render.
        /// </summary>
        MonitorNativeWindow _monitorWindow;
        /// <summary>
        /// Fixed-capacity result arrays that RenderQueryResults hands to the native side. Video
        /// slots need no extra memory, while app-data and text slots each own an unmanaged buffer
        /// that SetIOR arranges.
        /// </summary>
        RenderingResults<SVideoRenderingResults> _resultsVideo;
        RenderingResults<SAppDataRenderingResults> _resultsAppData;
        RenderingResults<STextRenderingResults> _resultsText;

        // MMCLIENT.DLL --------
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        static extern string Monitor_CreateContainer(IntPtr root, 
            IntPtr display,
            IntPtr hwnd,
            string logfilePath,
            int logLevel,
            ref IntPtr container);
        /// <summary>
        /// Each count goes in as the capacity of its array and comes back as the number of entries
        /// the native side filled.
        /// </summary>
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        static extern void Monitor_Render_QueryResults(IntPtr container,
            ref int countVideo,
            [In,Out] SVideoRenderingResults[] arrayVideoRenderingResults,
            ref int countAppData,
            [In,Out] SAppDataRenderingResults[] arrayAppDataRenderingResults,
            ref int countTextData,
            [In,Out] STextRenderingResults[] arrayTextRenderingResults);
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        static extern void Monitor_DestroyContainer(IntPtr container);
        /// <summary>
        /// Takes no container, so Dispose calls it only once the last live container is gone.
        /// </summary>
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        static extern void Monitor_Shutdown();
        // MMEXPORT.DLL --------
        [DllImport(MMExport_dll, CallingConvention = CallingConvention.Cdecl)]
        static extern string Monitor_CreateExportSession(IntPtr root);
        /// <summary>
        /// SizeParamIndex 11 names trackIdsCount as the array's count (parameters counted from
        /// zero, with the container at 0), so callers pass the array length there.
        /// </summary>
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        static extern string CreateTimeCompressorEndpoint(IntPtr container,
            string vmdaStorageSource,
            string archiveStorageSource,
            float areaIntersect,                // [0,1)
            string timeDiffBetweenTracks,       // "00:00:00"             
            uint maxObjOnFrame,
            string searchingTimeInterval,       // "00:02:00"
            string timeStep,                    // "00:00:00.5"
            string startTime,
            string stopTime,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.Struct, SizeParamIndex=11)]
            TrackData[] trackIds,
            int trackIdsCount);

        /// <summary>
        /// Same parameter layout as CreateTimeCompressorEndpoint, but the two storage sources are
        /// access-point strings rather than object reference strings.
        /// </summary>
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        static extern string CreateTimeCompressorEndpointByAccessPoints(IntPtr container,
            string vmdaStorageSource,
            string archiveStorageSource,
            float areaIntersect,                // [0,1)
            string timeDiffBetweenTracks,       // "00:00:00"             
            uint maxObjOnFrame,
            string searchingTimeInterval,       // "00:02:00"
            string timeStep,                    // "00:00:00.5"
            string startTime,
            string stopTime,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 11)]
            TrackData[] trackIds,
            int trackIdsCount);

        /// <summary>
        /// Expects the endpoint's object reference string, which is what ReleaseTimeCompressor
        /// produces.
        /// </summary>
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        static extern void DestroyTimeCompressorEndpoint(IntPtr container,
            string tc);
        /// <summary>
        /// Sources cross as an array of wide strings counted by sourcesCount, and isReverse crosses
        /// as a one-byte boolean.
        /// </summary>
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        static extern string CreatePullStylePlannedSequenceSource(IntPtr container,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.LPWStr, SizeParamIndex=2)]
            string[] sources,
            int sourcesCount,
            string beginTime,
            int position,
            [MarshalAs(UnmanagedType.I1)] 
            bool isReverse);

        /// <summary>
        /// Same layout as CreatePullStylePlannedSequenceSource, taking access-point strings; the
        /// returned string is used as an instance id, not as an object reference.
        /// </summary>
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        static extern string CreatePullStylePlannedSequenceSourceFromAccessPoints(IntPtr container,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 2)]
            string[] sources,
            int sourcesCount,
            string beginTime,
            int position,
            [MarshalAs(UnmanagedType.I1)]
            bool isReverse);

        // OTHER
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        static extern void Monitor_Enable_HWDecoding(
            [MarshalAs(UnmanagedType.I1)]
            bool enable);

        #region History
        /// <summary>
        /// Writes the new reader into historyReader, and a value still zero afterwards means
        /// failure. Every reader obtained must later be passed to
        /// Monitor_DestroyTrackHistoryReader.
        /// </summary>
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        static extern void Monitor_CreateTrackHistoryReader(IntPtr container,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 2)]
            string[] vmdaSources,
            int sourcesCount,
            uint trackId,
            string startTime,
            ref IntPtr historyReader);

        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        static extern void Monitor_DestroyTrackHistoryReader(IntPtr historyReader);

        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        static extern void GetTrackHistoryFrameCount(IntPtr historyReader,
            ref uint frameCount);

        /// <summary>
        /// Fills a caller-allocated array of frameCount entries, so GetTrackHistoryFrameCount must
        /// run first to size it.
        /// </summary>
        [DllImport(MMClient_dll, CallingConvention = CallingConvention.Cdecl)]
        static extern void GetTrackHistoryFrames(IntPtr historyReader,
            uint frameCount,
            [In, Out] TrackFrame[] frames);
        #endregion History

        // ------------------------------------------------

        public const int
            APPDATA_BUFFER_LENGTH = 1048576;
        /// <summary>
        /// Zero until the native container is created and again after Dispose. Most operations
        /// throw InvalidOperationException while it is zero, while RenderQueryResults instead
        /// empties the results.
        /// </summary>
        IntPtr _containerPtr = IntPtr.Zero;

        #endregion Container initialization code


        public RenderingResults<SVideoRenderingResults> ResultsVideo
        {
            get { return _resultsVideo; }
        }
        public RenderingResults<SAppDataRenderingResults> ResultsAppData
        {
            get { return _resultsAppData; }
        }
        public RenderingResults<STextRenderingResults> ResultsTextData
        {
            get { return _resultsText; }
        }

        /// <summary>
        /// Maps a viewport index to the last sample timestamp rendered there and the local
        /// wall-clock time it was recorded. It also serves as the lock for the last-rendered-time
        /// methods.
        /// </summary>
        Dictionary<int, KeyValuePair<ulong, DateTime>> _lastRenderedTimes = new Dictionary<int, KeyValuePair<ulong, DateTime>>();

        #region Construction
        /// <summary>
        /// Uses log level 30, which matches none of the names in LogLevelToInt, and the default log
        /// file path.
        /// </summary>
        public MonitorContainer(garvito.ngp.Common.ICorbaRoot corbaRoot, System.Windows.Forms.Control control)
        {
            DoCreate(corbaRoot, control, 30, makeGarvitoLogFilePath());
        }
        public MonitorContainer(garvito.ngp.Common.ICorbaRoot corbaRoot, System.Windows.Forms.Control control, string logLevel)
        {
            DoCreate(corbaRoot, control, LogLevelToInt(logLevel), makeGarvitoLogFilePath());
        }
        public MonitorContainer(garvito.ngp.Common.ICorbaRoot corbaRoot, System.Windows.Forms.Control control, string logLevel, string logFilePath)
        {
            DoCreate(corbaRoot, control, LogLevelToInt(logLevel), logFilePath);
        }

        /// <summary>
        /// Exact, case-sensitive match: "WARN" gives 20, while "warn", null or any unknown name
        /// falls to the default and gives 0, the same as "OFF".
        /// </summary>
        int LogLevelToInt(string logLevel)
        {
            switch (logLevel)
            {
                case "ALL": return 100;
                case "TRACE": return 60;
                case "DEBUG": return 50;
                case "INFO": return 40;
                case "WARN": return 20;
                case "ERROR": return 10;
                case "OFF": return 0;
                default: return 0;
            }
        }

        /// <summary>
        /// Builds the log path in a fixed subfolder of the per-user local application-data folder.
        /// It tries to create the folder first, ignores any failure, and returns the path either
        /// way.
        /// </summary>
        static string makeGarvitoLogFilePath()
        {
            var logsDir = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OV-Soft"), "Logs");
            try
            {
                Directory.CreateDirectory(logsDir);
            }
            catch { }
            return System.IO.Path.Combine(logsDir, "MonitorContainer.log");
        }

        /// <summary>
        /// Passes the control's window handle so the native monitor is tied to that window; with a
        /// null control it passes IntPtr.Zero and makes no window hook. The native call fills
        /// _containerPtr before SetIOR checks the returned string.
        /// </summary>
        void DoCreate(garvito.ngp.Common.ICorbaRoot corbaRoot, Control control, int logLevel, string logFilePath)
        {
            _corbaRoot = corbaRoot;
            var ior = MonitorContainer.Monitor_CreateContainer(corbaRoot.Handle,
                IntPtr.Zero, (control != null) ? control.Handle : IntPtr.Zero,
                logFilePath, logLevel, ref _containerPtr);
            // Dispose decrements this count and calls Monitor_Shutdown when it returns to zero.
            if (_containerPtr != IntPtr.Zero)
                System.Threading.Interlocked.Increment(ref g_monitorContainerCount);
            SetIOR(ior, control);
        }
        /// <summary>
        /// A reply such as "ERROR:bad root" becomes an exception ending in "bad root", because
        /// Substring(6) drops the six-character prefix. The literal "fake" selects
        /// FakeMonitorController, and anything else is parsed as an object reference string. A null
        /// reply throws NullReferenceException at StartsWith.
        /// </summary>
        void SetIOR(string ior, Control control)
        {
            if (ior.StartsWith("ERROR:"))
                throw new Exception("Could not create Monitor Container: " + ior.Substring(6));
            if (ior == "fake")
                _monitor = new FakeMonitorController();
            else
                _monitor = (garvito.ru.MMSS.MonitorR.Monitor)
                    OrbServices.GetSingleton().string_to_object(ior);
            if (control != null)
                _monitorWindow = new MonitorNativeWindow(control, this);
            // Video results are created with no allocate or release step per slot.
            _resultsVideo = new RenderingResults<SVideoRenderingResults>(null, null);
            // The first delegate gives each app-data slot an unmanaged buffer of
            // APPDATA_BUFFER_LENGTH bytes (1,048,576, i.e. 1 MiB), and the second frees it with
            // FreeHGlobal.
            _resultsAppData = new RenderingResults<SAppDataRenderingResults>(
                delegate(ref SAppDataRenderingResults item)
                {
                    item.DataPtr = Marshal.AllocHGlobal(APPDATA_BUFFER_LENGTH);
                },
                delegate(ref SAppDataRenderingResults item)
                {
                    Marshal.FreeHGlobal(item.DataPtr);
                });
            // Text slots get 64 * 1024 = 65,536 bytes each, released the same way.
            _resultsText = new RenderingResults<STextRenderingResults>(
                delegate(ref STextRenderingResults item)
                {
                    item.DataPtr = Marshal.AllocHGlobal(64 * 1024);
                },
                delegate(ref STextRenderingResults item)
                {
                    Marshal.FreeHGlobal(item.DataPtr);
                });
        }
        #endregion Construction

        #region Last-Rendered Time
        /// <summary>
        /// Forgets a viewport's entry, so LastRenderedSampleTime returns the default pair for it
        /// until a later render records it again.
        /// </summary>
        public void FreeLastRenderedSampleTime(int portIndex)
        {
            lock (_lastRenderedTimes)
                _lastRenderedTimes.Remove(portIndex);
        }
        /// <summary>
        /// A viewport never recorded, or already freed, yields the default pair: timestamp 0 and
        /// DateTime.MinValue.
        /// </summary>
        public KeyValuePair<ulong, DateTime> LastRenderedSampleTime(int portIndex)
        {
            lock (_lastRenderedTimes)
            {
                KeyValuePair<ulong, DateTime> result;
                _lastRenderedTimes.TryGetValue(portIndex, out result);
                return result;
            }
        }
        /// <summary>
        /// Reads the video results rather than the dictionary and takes the timestamp of the first
        /// item whose timestamp is non-zero.
        /// </summary>
        public ulong AnyLastRenderedSampleTime()
        {
            lock (_lastRenderedTimes)
            {
                return _resultsVideo.FirstOrDefault(delegate (ref SVideoRenderingResults item) { return item.TimestampQword != 0; }).TimestampQword;
            }
        }
        /// <summary>
        /// Stamps every viewport reported in this render with its sample timestamp and the current
        /// local time. Video, app-data and text are written in that order, so when a viewport
        /// appears in more than one list the text entry wins. For example, viewport 2 with video
        /// timestamp 100 and text timestamp 90 ends up with 90.
        /// </summary>
        private void UpdateTimestamps()
        {
            lock (_lastRenderedTimes)
            {
                _resultsVideo.ForEach(delegate (ref SVideoRenderingResults item)
                {
                    _lastRenderedTimes[item.Viewport] = new KeyValuePair<ulong, DateTime>(item.TimestampQword, DateTime.Now);
                });
                _resultsAppData.ForEach(delegate (ref SAppDataRenderingResults item)
                {
                    _lastRenderedTimes[item.Viewport] = new KeyValuePair<ulong, DateTime>(item.TimestampQword, DateTime.Now);
                });
                _resultsText.ForEach(delegate (ref STextRenderingResults item)
                {
                    _lastRenderedTimes[item.Viewport] = new KeyValuePair<ulong, DateTime>(item.TimestampQword, DateTime.Now);
                });
            }
        }
        #endregion Last-Rendered Time

        #region Export
        /// <summary>
        /// Requires the native container to exist, although the export library is called with the
        /// ORB root handle rather than the container. Any failure is logged and rethrown unchanged.
        /// </summary>
        public Session CreateExportSession()
        {
            if (_containerPtr == IntPtr.Zero)
                throw new InvalidOperationException("Monitor container not created");
            try
            {
                var ior = Monitor_CreateExportSession(_corbaRoot.Handle);
                return (Session)OrbServices.GetSingleton().string_to_object(ior);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Couldn't export data.");
                throw;
            }
        }
        #endregion Export

        #region TimeCompression
        /// <summary>
        /// Fixed tuning values go to the native side as strings: area intersection 0.6, a zero time
        /// difference that TimeSpan.ToString renders as "00:00:00", a 120-second search interval
        /// rendered as "00:02:00", and a 500 ms step rendered as "00:00:00.5000000". The storage
        /// source is first turned into its object reference string, and a null trackIds is passed
        /// with count 0.
        /// </summary>
        public Endpoint CompressByIOR(StorageSource vmdaStorageSource, string archiveIOR, 
            uint maxObjects, DateTime startTime, DateTime stopTime, TrackData[] trackIds)
        {
            if (_containerPtr == IntPtr.Zero)
                throw new InvalidOperationException("The monitor container hasn't been created yet.");
            if (vmdaStorageSource == null)
                throw new NullReferenceException("The vmda storageSource is null.");
            TimeSpan maxError = TimeSpan.FromSeconds(0);
            TimeSpan searchingTimeInterval = TimeSpan.FromSeconds(120);
            TimeSpan timeStep = TimeSpan.FromMilliseconds(500);
            var ior = MonitorContainer.CreateTimeCompressorEndpoint(_containerPtr,
                OrbServices.GetSingleton().object_to_string(vmdaStorageSource), archiveIOR,
                0.6f, maxError.ToString(), maxObjects, searchingTimeInterval.ToString(), timeStep.ToString(),
                startTime.ToPosixString(), stopTime.ToPosixString(),
                trackIds, (trackIds != null) ? trackIds.Length : (0));
            return (Endpoint)OrbServices.GetSingleton().string_to_object(ior);
        }

        /// <summary>
        /// Same fixed tuning values as CompressByIOR, but both sources are passed as access-point
        /// strings without conversion.
        /// </summary>
        public Endpoint CompressByAccessPoint(string vmdaStorageSourceAP, string vidoeStorageSourceAP, 
            uint maxObjects, DateTime startTime, DateTime stopTime, TrackData[] trackIds)
        {
            if (_containerPtr == IntPtr.Zero)
                throw new InvalidOperationException("The monitor container hasn't been created yet.");

            TimeSpan maxError = TimeSpan.FromSeconds(0);
            TimeSpan searchingTimeInterval = TimeSpan.FromSeconds(120);
            TimeSpan timeStep = TimeSpan.FromMilliseconds(500);
            var ior = MonitorContainer.CreateTimeCompressorEndpointByAccessPoints(_containerPtr,
                vmdaStorageSourceAP, vidoeStorageSourceAP,
                0.6f, maxError.ToString(), maxObjects, searchingTimeInterval.ToString(), timeStep.ToString(),
                startTime.ToPosixString(), stopTime.ToPosixString(),
                trackIds, (trackIds != null) ? trackIds.Length : (0));
            return (Endpoint)OrbServices.GetSingleton().string_to_object(ior);
        }
        
        /// <summary>
        /// Pairs with either Compress method: it converts the endpoint back to its object reference
        /// string, which is what DestroyTimeCompressorEndpoint expects.
        /// </summary>
        public void ReleaseTimeCompressor(Endpoint tc)
        {
            string stc = OrbServices.GetSingleton().object_to_string(tc);
            MonitorContainer.DestroyTimeCompressorEndpoint(_containerPtr, stc);
        }
        #endregion TimeCompression

        #region Merge
        /// <summary>
        /// Converts every source to its object reference string in enumeration order, then passes
        /// the whole list with its count; the start position enum crosses as its integer value.
        /// </summary>
        public StorageEndpoint Merge(IEnumerable<StorageSource> sources, DateTime beginTime,
            EStartPosition position, bool isReverse)
        {
            if (_containerPtr == IntPtr.Zero)
                throw new InvalidOperationException("The monitor container hasn't been created yet.");
            
            List<string> sourceIORs = new List<string>();
            foreach (StorageSource s in sources)
            {
                var ior = OrbServices.GetSingleton().object_to_string(s);
                sourceIORs.Add(ior);
            }
            var tmsIOR = MonitorContainer.CreatePullStylePlannedSequenceSource(_containerPtr,
                sourceIORs.ToArray(), sourceIORs.Count,
                beginTime.ToPosixString(), (int) position, isReverse);
            return (StorageEndpoint)OrbServices.GetSingleton().string_to_object(tmsIOR);
        }

        /// <summary>
        /// Copies the sequence into a list once, so the array and the count passed always agree.
        /// The native return string becomes the instanceId of an EndpointRef whose accessPoint is
        /// empty.
        /// </summary>
        public EndpointRef Merge(IEnumerable<string> storageSourceAPs, DateTime beginTime, 
            EStartPosition position, bool isReverse)
        {
            var sourceAPs = new List<string>(storageSourceAPs);
            var tmsInterfaceId = MonitorContainer.CreatePullStylePlannedSequenceSourceFromAccessPoints(_containerPtr,
                sourceAPs.ToArray(), sourceAPs.Count,
                beginTime.ToPosixString(), 
                (int)position,
                isReverse);
            return new EndpointRef { accessPoint = String.Empty, instanceId = tmsInterfaceId };
        }

        #endregion Merge

        #region History
        /// <summary>
        /// Runs create, count, fill and destroy on a native reader. The count sizes a fresh array
        /// that replaces whatever frames held, so a count of 0 leaves frames as an empty array.
        /// sourcesCount travels as the array's count parameter, so it should equal
        /// vmdaSources.Length.
        /// </summary>
        public void GetTrackHistoryByIOR(string[] vmdaSources, int sourcesCount, uint trackId, DateTime startTime, ref TrackFrame[] frames)
        {
            if (_containerPtr == IntPtr.Zero)
                throw new InvalidOperationException("The monitor container hasn't been created yet.");

            IntPtr historyReader = IntPtr.Zero;

            MonitorContainer.Monitor_CreateTrackHistoryReader(_containerPtr, vmdaSources, sourcesCount, trackId, startTime.ToPosixString(), ref historyReader);

            // A zero reader means creation failed, and nothing needs destroying in that case.
            if (IntPtr.Zero == historyReader)
                throw new InvalidOperationException("TrackHistoryReader is not accessible");

            uint frameCount = 0;
            MonitorContainer.GetTrackHistoryFrameCount(historyReader, ref frameCount);
            frames = new TrackFrame[frameCount];
            MonitorContainer.GetTrackHistoryFrames(historyReader, frameCount, frames);

            MonitorContainer.Monitor_DestroyTrackHistoryReader(historyReader);
        }

        public void GetTrackHistoryByAccessPoints(string[] vmdaSources, int sourcesCount, uint trackId, DateTime startTime, ref TrackFrame[] frames)
        {
            throw new NotSupportedException();
        }
        #endregion History

        //----------------------------------------------

        #region IMonitorContainer Members
        public garvito.ru.MMSS.MonitorR.Monitor Controller
        {
            // The CORBA monitor resolved in SetIOR, or the fake controller; null after Dispose.
            get { return _monitor; }
        }
        #endregion
        #region IDisposable Members
        /// <summary>
        /// Teardown runs in dependency order: the window hook first so no further paint message
        /// reaches Render, then the native container, then the result collections. Each step checks
        /// its field and then clears it, so a second call, for example from the finalizer, skips
        /// work already done.
        /// </summary>
        public void Dispose()
        {
            if (_monitorWindow != null)
            {
                _monitorWindow.Dispose();
                _monitorWindow = null;
            }
            _monitor = null;
            if (_containerPtr != IntPtr.Zero)
            {
                try
                {
                    Monitor_DestroyContainer(_containerPtr);
                }
                catch { } // Can throw when called from Finalizer while Application.Exit is running
                _containerPtr = IntPtr.Zero;
                // When the last live container goes, the process-wide native shutdown runs.
                if (System.Threading.Interlocked.Decrement(ref g_monitorContainerCount) == 0)
                {
                    try
                    {
                        Monitor_Shutdown();
                    }
                    catch { } // Can throw when called from Finalizer while Application.Exit is running
                }
            }
            if (_resultsVideo != null)
            {
                _resultsVideo.Dispose();
                _resultsVideo = null;
            }
            if (_resultsAppData != null)
            {
                _resultsAppData.Dispose();
                _resultsAppData = null;
            }
            if (_resultsText != null)
            {
                _resultsText.Dispose();
                _resultsText = null;
            }
        }
        /// <summary>
        /// Runs Dispose on the finalizer thread; the empty catch blocks in Dispose exist for that
        /// path.
        /// </summary>
        ~MonitorContainer()
        {
            this.Dispose();
        }
        public void Render()
        {
            RenderQueryResults();
        }
        /// <summary>
        /// Each count starts as the full capacity of its array, and the native call writes back how
        /// many entries it used. For example, 16 video slots with 3 active viewports come back as
        /// countVideo 3, and Length becomes 3. A failure while applying the lengths is logged
        /// rather than thrown, and timestamps are updated either way. With no native container, all
        /// three lengths are set to 0.
        /// </summary>
        private void RenderQueryResults()
        {
            if (_containerPtr != IntPtr.Zero)
            {
                int countVideo = _resultsVideo._results.Length;
                int countAppData = _resultsAppData._results.Length;
                int countTextData = _resultsText._results.Length;
                Monitor_Render_QueryResults(_containerPtr,
                    ref countVideo, _resultsVideo._results,
                    ref countAppData, _resultsAppData._results,
                    ref countTextData, _resultsText._results);
                try
                {
                    _resultsVideo.Length = countVideo;
                    _resultsAppData.Length = countAppData;
                    _resultsText.Length = countTextData;
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }

                UpdateTimestamps();
            }
            else
            {
                _resultsVideo.Length = 0;
                _resultsAppData.Length = 0;
                _resultsText.Length = 0;
            }
        }
        /// <summary>
        /// A port of 0 becomes 49999, and a numeric suffix after the first colon replaces the port
        /// and is cut from the host. The host is then upper-cased, and "localhost" or an empty host
        /// is replaced by this machine's name. So ("cam1:8080", 0) gives ("CAM1", 8080), while
        /// "srv:" keeps the whole string as the host because nothing follows the colon. A null host
        /// throws at IndexOf.
        /// </summary>
        public static void NormalizeHostAndPort(ref string host, ref int port)
        {
            string h = host;
            int p = port;
            if (p == 0)
                p = 49999;
            int idx = h.IndexOf(':');
            int parsedPort;
            if (idx >= 0 && idx < h.Length - 1 && Int32.TryParse(h.Substring(idx + 1), out parsedPort))
            {
                p = parsedPort;
                h = h.Substring(0, idx);
            }
            h = h.ToUpperInvariant();
            if ("LOCALHOST" == h || "" == h)
                h = Environment.MachineName.ToUpperInvariant();
            host = h;
            port = p;
        }
        /// <summary>
        /// Passes no container handle, so it works whether or not this instance's native container
        /// exists.
        /// </summary>
        public void EnableHWDecoding(bool enable)
        {
            MonitorContainer.Monitor_Enable_HWDecoding(enable);
        }
        #endregion
    }
    /// <summary>
    /// Subclasses an existing control's window to watch for one private message. No such message
    /// reaches the window under X11, so a timer calls Render as well, 25 times a second.
    /// </summary>
    class MonitorNativeWindow : NativeWindow, IDisposable
    {
        MonitorContainer monitorContainer;
        Timer renderTimer = new Timer { Interval = 40 };

        /// <summary>
        /// 0x8000 is WM_APP, the first Win32 message number reserved for an application's own use;
        /// when it arrives, Render pulls fresh results.
        /// </summary>
        const int WM_USER_PAINT = 0x8000;
        /// <summary>
        /// Hooks the control's current handle and releases it when that handle is destroyed, so a
        /// recreated handle is not hooked.
        /// </summary>
        public MonitorNativeWindow(Control control, MonitorContainer monitorContainer)
        {
            this.monitorContainer = monitorContainer;
            AssignHandle(control.Handle);
            control.HandleDestroyed += new EventHandler(OnHandleDestroyed);
            renderTimer.Tick += delegate { if (this.monitorContainer != null) this.monitorContainer.Render(); };
            renderTimer.Start();
        }
        private void OnHandleDestroyed(object sender, EventArgs e)
        {
            ReleaseHandle();
        }
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_USER_PAINT)
            {
                monitorContainer.Render();
            }
            // The message still reaches the control's normal handling after the render.
            base.WndProc(ref m);
        }
        #region IDisposable Members
        /// <summary>
        /// Detaches from the window and drops the container reference, so no later message can
        /// reach Render.
        /// </summary>
        public void Dispose()
        {
            renderTimer.Dispose();
            ReleaseHandle();
            monitorContainer = null;
        }
        #endregion
    }
}
