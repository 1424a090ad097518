/*
 * Drives archive playback for one viewport. It copies the storage sources and keeps a time range;
 * Bind then supplies the monitor controller and the archive group. Play, Seek, ResetPlayback and
 * AdvanceFrame all go through checkConnection. That method either opens a source reader endpoint
 * and attaches it to the group, or resets playback on the endpoint that already exists. The shared
 * position is _sourceReaderBeginTime, refreshed from the monitor's last rendered sample time
 * before most decisions. A seek requested before Bind is stored and replayed when Bind runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using omg.org.CORBA;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.mmss.Monitor;
using garvito.ru.MMSS;
using garvito.ru.MMSS.MonitorR;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class ArchiveIterator : IArchiveIterator
    {
        /// <summary>
        /// Refreshes from the last rendered sample before returning, so it reports what was shown
        /// rather than only the last requested start; throws once disposed.
        /// </summary>
        public DateTime CurrentPosition
        {
            get
            {
                checkDisposed();
                updateLastRenderedTime();
                return _sourceReaderBeginTime;
            }
        }
        /// <summary>
        /// Copied from the constructor argument; its count decides between a direct storage
        /// endpoint (one) and a merged endpoint (more than one).
        /// </summary>
        private readonly List<Robust<StorageSource>> _sources;
        private StorageEndpoint _endpoint;
        private TimeRange _range;
        private bool _disposed;
        /// <summary>
        /// Sent with every connect request and port setting; only SetCookie changes it.
        /// </summary>
        private int _cookie ;
        private MediaSourceGroupBinding _binding ;
        private Monitor _controller ;
        private IMonitorContainer _monitorContainer ;
        private ArchiveGroupWrap _archiveGroup ;
        private int _viewport ;
        private ArchiveIteratorState _state;
        /// <summary>
        /// Stays true until an endpoint is created or reset; set again when a seek moves the
        /// position, the direction changes or the position is pulled back into the range.
        /// </summary>
        private bool _needToResetPlayback = true;

        /// <summary>
        /// Start time for the next endpoint creation or reset, and also the value CurrentPosition
        /// reports.
        /// </summary>
        private DateTime _sourceReaderBeginTime ;
        /// <summary>
        /// Last explicitly sought time, MinValue when no seek has happened; checkConnection lets it
        /// override the rendered position.
        /// </summary>
        private DateTime _seekPositionTime ;

        /// <summary>
        /// Speed is _velocityMul/_velocityDiv; a zero multiplier means paused and a negative one
        /// means reverse.
        /// </summary>
        private int _velocityMul;
        private uint _velocityDiv = 1;
        private bool _isRevers = false;

        /// <summary>
        /// Seek saved while no controller is bound; Bind replays it and ResetPlayback clears it.
        /// </summary>
        private AutoSeekOnConnect _autoSeekOnConnect;

        public ArchiveIterator(IEnumerable<Robust<StorageSource>> sources, TimeRange range)
        {
            // Starts at the range beginning with no recorded seek.
            _state = ArchiveIteratorState.NotViewed;
            _sources = new List<Robust<StorageSource>>(sources);
            _range = range;
            _sourceReaderBeginTime = range.Begin;
            _seekPositionTime = DateTime.MinValue;
        }

        public bool IsGroupwise { get; set; }

        public TimeRange Position
        {
            get
            {
                return new TimeRange(CurrentPosition, CurrentPosition);
            }
        }

        public TimeRange Range
        {
            get
            {
                checkDisposed();
                return _range;
            }
            set
            {
                checkDisposed();
                _range = value;
            }
        }

        public ArchiveIteratorState State
        {
            get
            {
                checkDisposed();
                // Without a bound controller the state reads NotViewed, whatever _state holds.
                return _controller == null ? ArchiveIteratorState.NotViewed : _state;
            }
        }

        public void Play(int velocityMul, uint velocityDiv)
        {
            Log.Debug("velocityMul<{0}>, velocityDiv<{1}>", velocityMul, velocityDiv);
            checkDisposed();
            if (_controller == null)
            {
                throw new Exception("Iterator is not connected to rendering controller yet.");
            }
            // A zero divisor forces a zero multiplier, and a zero multiplier forces divisor 1:
            // Play(3, 0) becomes 0/1 and Paused, while Play(-2, 1) plays in reverse at 2/1.
            _velocityMul = velocityDiv == 0 ? 0 : velocityMul;
            _velocityDiv = _velocityMul == 0 ? 1 : velocityDiv;
            updateLastRenderedTime();

            // In groupwise mode the connection and speed are not touched here; only direction and
            // state are updated.
            if (!IsGroupwise)
            {
                // Pausing leaves the connection alone; only a non-zero speed ensures an endpoint
                // exists with the matching direction.
                if (_velocityMul != 0)
                {
                    checkConnection(_velocityMul < 0, FrameStartPosition.Auto);
                }
                // Only magnitudes are sent, because direction travels as the endpoint's reverse
                // flag; values outside the short range wrap in the cast.
                _archiveGroup.SetPlaybackSpeed((short) Math.Abs(_velocityMul), (short) Math.Abs(_velocityDiv));
            }
            // At zero speed the previous direction is kept, so a paused reverse stream resumes in
            // reverse.
            _isRevers = CalcReverse(_velocityMul, _isRevers);
            _state = _velocityMul == 0 ? ArchiveIteratorState.Paused : ArchiveIteratorState.Viewed;
        }

        public void Pause()
        {
            Play(0, 1);
        }

        public void AdvanceFrame(FrameStartPosition frameStartPosition)
        {
            Log.Debug("frameStartPosition<{0}>", frameStartPosition);
            checkDisposed();
            if (_controller == null)
            {
                throw new Exception("Iterator is not connected to rendering controller yet.");
            }
            // Frame stepping requires the paused state, so a playing iterator is paused first.
            if (ArchiveIteratorState.Paused != _state)
            {
                Pause();
            }
            updateLastRenderedTime();
            // Key-frame steps connect in reverse; Frame and Auto steps connect forward.
            checkConnection(frameStartPosition == FrameStartPosition.Key, frameStartPosition);
        }

        public void AdvanceOne()
        {
            // Unlike the other playback calls, this checks neither disposal nor binding;
            // _archiveGroup must already be set by Bind.
            _archiveGroup.Advance();
        }

        public void Seek(SeekPosition seekPosition, TimeSpan timeSpan)
        {
            Seek(seekPosition, timeSpan, FrameStartPosition.Auto);
        }

        public void Seek(SeekPosition seekPosition, TimeSpan timeSpan, FrameStartPosition frameStartPosition)
        {
            Log.Debug("seekPosition<{0}> timeSpan<{1}> frameStartPosition<{2}>", seekPosition, timeSpan, frameStartPosition);

            // Before Bind, the seek is only recorded for replay and nothing else happens.
            if (!checkControllerNotNull(seekPosition, timeSpan)) return;

            // Pause overwrites state and speed, so they are saved here; playback resumes at the
            // old speed only if it was Viewed before.
            var oldState = _state;
            var oldVelocityMul = _velocityMul;
            var oldVelocityDiv = _velocityDiv;
            Pause();
            // Uses the direction from before the pause, which Pause itself keeps through
            // CalcReverse.
            ResetPlayback(_isRevers, seekPosition, timeSpan, frameStartPosition);
            if (ArchiveIteratorState.Viewed != oldState) return;
            Play(oldVelocityMul, oldVelocityDiv);
        }
        public bool IsDisposed => _disposed;

        public bool KeepTimestamp { get; set; }

        public void Dispose()
        {
            // The endpoint is torn down before the flag is set, because doDestroyEndpoint calls
            // checkDisposed and would throw afterwards.
            if (IsDisposed) return;
            doDestroyEndpoint();
            _disposed = true;
        }

        public void Bind(MediaSourceGroupBinding binding, int viewport)
        {
            // Logs the archive names joined with '@'.
            Log.Debug("For archives<{0}> and liveAddress<{1}>", binding.Archives.Aggregate("",(res, arch) => 
                res = res + "@" + arch.Name), binding.LiveAddress);
            checkDisposed();
            _binding = binding;
            _monitorContainer = _binding.MonitorContainer;
            _controller = _monitorContainer.Controller;
            _archiveGroup = _binding.SourceGroup.ArchiveGroup;
            _viewport = viewport;
            // A binding without a controller leaves the state unchanged.
            if (_controller != null)
            {
                _state = ArchiveIteratorState.Paused;
            }
            // Replays a seek made before binding, with Auto frame start.
            if (_autoSeekOnConnect != null)
            {
                Seek(_autoSeekOnConnect.Pos, _autoSeekOnConnect.TS);
            }
        }

        private class AutoSeekOnConnect
        {
            public readonly SeekPosition Pos;
            public readonly TimeSpan TS;
            public AutoSeekOnConnect(SeekPosition seekPosition, TimeSpan timeSpan)
            {
                Pos = seekPosition;
                TS = timeSpan;
            }
        }

        /// <summary>
        /// Computes a start setting without touching the connection, though it still refreshes
        /// _sourceReaderBeginTime from the rendered time.
        /// </summary>
        public PortEndpointSetting CalcPlaybackSettings(SeekPosition seekPosition, TimeSpan timeSpan,
            FrameStartPosition frameStartPosition, bool tryFindAnyLastRT = false)
        {
            updateLastRenderedTime(tryFindAnyLastRT);

            var beginTime = getSourceReaderBeginTime(seekPosition, timeSpan);
            if (isNeedToCorrectCurrentPosition())
            {
                // The check looks at the stored position, not at beginTime; when that position is
                // outside the range, the start snaps to the range edge that the current speed's
                // sign points to.
                beginTime = isCurrentVelocityReverse() ? _range.End : _range.Begin;
            }

            var res = new PortEndpointSetting
            {
                startTime = beginTime.ToPosixString(),
                startPos = convertStartPosition(frameStartPosition),
                portIndex = _viewport,
                cookie = _cookie
            };
            Log.Debug("SeekPosition<{0}> TimeSpan<{1}> frameStartPosition<{2}> StartTime<{3}> Viewport<{4}> Binding<{5}>",
                seekPosition, timeSpan, frameStartPosition, res.startTime, _viewport, _binding.LiveAddress);
            return res;
        }

        public TimeSpan RenderTimeDiff()
        {
            // A zero key means nothing has been rendered for this viewport, giving zero; otherwise
            // the result is the local clock minus the pair's time value.
            var pair = _monitorContainer.LastRenderedSampleTime(_viewport);
            if (pair.Key == 0)
            {
                return TimeSpan.Zero;
            }
            return DateTime.Now - pair.Value;
        }

        public bool IsVideo()
        {
            // Plain substring match on the live address.
            return _binding.LiveAddress.Contains(".video");
        }

        private bool isNeedToCorrectCurrentPosition()
        {
            // True only for a range with a real start, an end not in DateTime.MaxValue's year, and
            // a position outside it. With a range of 10:00–11:00 and a position of 11:05, it is
            // true; a range ending in year 9999 counts as open and gives false.
            return _range.Begin != DateTime.MinValue && (_sourceReaderBeginTime < _range.Begin || _range.End < _sourceReaderBeginTime)
                && _range.End.Year != DateTime.MaxValue.Year;                
        }

        private void updateLastRenderedTime(bool tryFindAnyLastRT = false)
        {
            // Looks at any viewport instead of this one.
            if (tryFindAnyLastRT)
            {
                updateAnyLastRenderedTime();
                return;
            }
            var lastRenderedTime = getLastRenderedTime();
            // MinValue (nothing rendered) and MaxValue are skipped so the position is never
            // overwritten by a sentinel.
            if (lastRenderedTime != DateTime.MaxValue && lastRenderedTime != DateTime.MinValue)
            {
                _sourceReaderBeginTime = lastRenderedTime;
            }
        }

        private void updateAnyLastRenderedTime()
        {
            var lastRTAnyViewport = _monitorContainer.AnyLastRenderedSampleTime();
            // Zero means no viewport has rendered anything.
            if (lastRTAnyViewport == 0)
            {
                return;
            }
            var lastRenderedTime = TimestampQword.Convert(lastRTAnyViewport);
            if (lastRenderedTime != DateTime.MaxValue && lastRenderedTime != DateTime.MinValue)
            {
                _sourceReaderBeginTime = lastRenderedTime;
            }
        }

        private DateTime getLastRenderedTime()
        {
            var lastRT = _monitorContainer.LastRenderedSampleTime(_viewport).Key;
            // Zero maps to MinValue, which updateLastRenderedTime ignores.
            return lastRT == 0 ? DateTime.MinValue : TimestampQword.Convert(lastRT);
        }

        public void ResetPlayback(bool isRevers, SeekPosition seekPosition, TimeSpan timeSpan, FrameStartPosition frameStartPosition)
        {
            Log.Debug("SeekPosition<{0}> TimeSpan<{1}>", seekPosition, timeSpan);
            checkDisposed();
            if (!checkControllerNotNull(seekPosition, timeSpan)) return;

            updateLastRenderedTime();

            var newTime = getSourceReaderBeginTime(seekPosition, timeSpan);
            // A target equal to the current position records no seek, though checkConnection may
            // still reset for a direction change or a range correction.
            if (newTime != _sourceReaderBeginTime)
            {
                _sourceReaderBeginTime = newTime;
                _seekPositionTime = newTime;
                _needToResetPlayback = true;
            }
            checkConnection(isRevers, frameStartPosition);
            // Any pending seek from before binding is now superseded.
            _autoSeekOnConnect = null;           
        }

        void createConnection(EndpointParams endpointParams)
        {
            updateLastRenderedTime();
            Log.Debug("Create endpoint: Viewport<{0}> LiveAddress<{1}> BeginTime<{2}>, Reverse<{3}>, FrameStartPosition<{4}>",
                _viewport, _binding.LiveAddress, endpointParams.BeginTime.ToString("dd.MM.yyyy HH:mm:ss:ffff"),
                endpointParams.Reverse, endpointParams.FrameStartPosition);

            // With one source, the endpoint comes from the success callback; if that callback does
            // not run, _endpoint stays null and nothing is attached.
            if (_sources.Count == 1)
            {
                _sources.First().ExecuteMethod(
                    storage => storage.GetSourceReaderEndpoint(endpointParams.BeginTime.ToPosixString(),
                        convertStartPosition(endpointParams.FrameStartPosition), true,
                        endpointParams.Reverse ? 1 : 0, EEndpointReaderPriority.eEndpointReaderPriotityHigh),
                    ep =>
                    {
                        _endpoint = ep;
                    },
                    Log.Error
                );
            }
            else if (_sources.Count > 1)
            {
                // With several sources, every storage is collected and the monitor container
                // merges them into one endpoint.
                var sources = new List<StorageSource>();
                foreach (var src in _sources)
                {
                    src.ExecuteMethod(storage => sources.Add(storage));
                }
                _endpoint = _monitorContainer.Merge(sources, endpointParams.BeginTime, 
                    convertStartPosition(endpointParams.FrameStartPosition), endpointParams.Reverse);
            }
            // The endpoint reaches the group as a stringified ORB object reference; without an
            // endpoint the flag stays set and the next checkConnection tries to create one again.
            if (_endpoint != null)
            {
                var cbSE = new ConnectByStorageEP(_viewport, new EndpointRef { accessPoint = string.Empty, 
                    instanceId = OrbServices.GetSingleton().object_to_string(_endpoint) }, 
                    _cookie);
                _archiveGroup.AddByStorageEP(new[] { cbSE });
                _needToResetPlayback = false;
            }
            
        }

        void resetPlayback(EndpointParams endpointParams)
        {
            Log.Debug("BeginTime<{0}>, Reverse<{1}>, FrameStartPosition<{2}>, SourcesCount<{3}>",
                endpointParams.BeginTime.ToString("dd.MM.yyyy HH:mm:ss:ffff"), endpointParams.Reverse, endpointParams.FrameStartPosition, _sources.Count);
            // Without an endpoint nothing is reset and _needToResetPlayback stays true.
            if (_endpoint != null)
            {
                var newPos = new[]
                {
                    new PortEndpointSetting
                    {
                        startTime = endpointParams.BeginTime.ToPosixString(),
                        startPos = convertStartPosition(endpointParams.FrameStartPosition),
                        portIndex = _viewport,
                        cookie = _cookie
                    }
                };
                _archiveGroup.ResetPlayback(endpointParams.Reverse ? EPlayModeFlags.EPlayModeFlagReverse : EPlayModeFlags.EPlayModeFlagsNone, newPos);
                _needToResetPlayback = false;
            }
        }

        bool isCurrentVelocityReverse()
        {
            return _velocityMul < 0;
        }

        private void checkConnection(bool isRevers, FrameStartPosition frameStartPosition)
        {
            // Order matters: flag direction or correction changes, clamp to the range, let a
            // recorded seek win, then create or reset.
            var isNeedToCorrect = isNeedToCorrectCurrentPosition();
            if (isNeedToCorrect || isRevers != _archiveGroup.IsReverse)
            {
                _isRevers = isRevers;
                _needToResetPlayback = true;
            }

            if (isNeedToCorrect)
            {
                // The edge follows the current speed's sign, not the isRevers argument.
                _sourceReaderBeginTime = isCurrentVelocityReverse() ? _range.End : _range.Begin;
            }

            // A recorded seek time replaces both the rendered position and the clamped edge.
            if (_seekPositionTime != _sourceReaderBeginTime && _seekPositionTime != DateTime.MinValue)
            {
                _sourceReaderBeginTime = _seekPositionTime;
            }

            var endpointParams = new EndpointParams
            {
                BeginTime = _sourceReaderBeginTime,
                Reverse = _isRevers,
                FrameStartPosition = frameStartPosition
            };
            Log.Debug("BeginTime<{0}> EndpointIsNull<{1}> NeedToResetPlayback<{2}>", _sourceReaderBeginTime, _endpoint == null, _needToResetPlayback);
            // A new connection already starts at the requested time, so no reset follows it.
            if (_endpoint == null)
            {
                createConnection(endpointParams);
                return;
            }
            if (_needToResetPlayback)
            {
                resetPlayback(endpointParams);
            }
        }

        struct EndpointParams
        {
            public DateTime BeginTime { get; set; }
            public bool Reverse { get; set; }
            public FrameStartPosition FrameStartPosition { get; set; }
        }

        /// <summary>
        /// Disconnects only when a controller is bound; errors are logged and the endpoint is
        /// dropped either way, and the viewport's rendered timestamp is freed unless KeepTimestamp
        /// is set.
        /// </summary>
        private void doDestroyEndpoint()
        {
            checkDisposed();
            if (_endpoint != null)
            {
                try
                {
                    if (_controller != null)
                    {
                        Log.Debug("Viewport<{0}> LiveAddress<{1}>", _viewport, _binding.LiveAddress);
                        _archiveGroup.Disconnect(_viewport);
                        _binding.SetDisconnected();
                        if (!KeepTimestamp)
                        {
                            _monitorContainer.FreeLastRenderedSampleTime(_viewport);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
                _endpoint = null;
            }
        }

        private void checkDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("ArchiveIterator");
            }
        }

        private bool checkControllerNotNull(SeekPosition seekPosition, TimeSpan timeSpan)
        {
            if (_controller == null)
            {
                // Recorded so Bind can replay the seek once a controller exists.
                _autoSeekOnConnect = new AutoSeekOnConnect(seekPosition, timeSpan);
                return false;
            }
            return true;
        }

        private EStartPosition convertStartPosition(FrameStartPosition frameStartPosition)
        {
            switch (frameStartPosition)
            {
                case FrameStartPosition.Frame:
                    return EStartPosition.ePosFrame;
                case FrameStartPosition.Auto:
                    return EStartPosition.ePosAuto;
                case FrameStartPosition.Key:
                    return EStartPosition.ePosKey;
                default:
                    // Any value outside the three handled ones throws.
                    throw new NotSupportedException(string.Format("FrameStartPosition <{0}> are not supported", frameStartPosition));
            }
        }
        public bool IsConnected => _endpoint != null;

        private DateTime getSourceReaderBeginTime(SeekPosition seekPosition, TimeSpan timeSpan)
        {
            var newTime = _sourceReaderBeginTime;
            // Begin and End use the matching range edge as the base; other values offset from the
            // current position.
            switch (seekPosition)
            {
                case SeekPosition.Begin:
                    newTime = _range.Begin;
                    break;
                case SeekPosition.End:
                    newTime = _range.End;
                    break;
            }

            newTime += timeSpan;
            // Clamped to the range: for 10:00–11:00, End with −5 min gives 10:55, and Begin with
            // −1 min gives 10:00.
            if (newTime < _range.Begin)
            {
                newTime = _range.Begin;
            }
            if (newTime > _range.End)
            {
                newTime = _range.End;
            }
            return newTime;
        }

        public static bool CalcReverse(int velocityMultiplier, bool isRevers)
        {
            // A negative speed means reverse, a positive one means forward, and zero keeps the
            // previous direction.
            return ((velocityMultiplier < 0) || ((velocityMultiplier <= 0) && isRevers));
        }

        public void SetCookie(int cookie)
        {
            _cookie = cookie;
        }
    }
}
