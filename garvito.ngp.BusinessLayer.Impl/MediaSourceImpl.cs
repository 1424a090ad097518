/*
 * Shared logic for media sources that live under a host, such as camera channels and
 * motion-analysis sources: it binds the live address to monitors and source groups and queries
 * recorded archives. Each archive call first resolves a storage source through the overridable
 * TryGetStorageSource and runs the remote call inside the Robust wrapper's ExecuteMethod. It then
 * converts the storage's millisecond offsets from 1900-01-01 into DateTime values. The
 * multi-archive variants call the single-archive ones once per archive and merge or concatenate
 * the results. Export writes to a file named in the export settings and returns a read-only stream
 * that deletes that file when it is closed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using garvito.ru;
using garvito.ngp.Common.Logging;
using omg.org.CosTrading;
using garvito.ngp.Common;

using garvito.ru.MMSS;
using garvito.ru.MMSS.StorageSource_package;
using garvito.ngp.mmss.Monitor;
using garvito.ngp.Component;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Base class for GrabberChannel and VmdaSource
    /// </summary>
    internal abstract class MediaSourceImpl : IMediaSource, IMediaArchive
    {
        protected readonly Host _host;
        protected readonly string _origin;
        private readonly string _mediaType;
        private readonly string _liveAddress;

        protected Host Host
        {
            get { return _host; }
        }

        protected MediaSourceImpl(Host host, string origin, string liveAddress, string mediaType)
        {
            _host = host;
            _origin = origin;
            _liveAddress = liveAddress;
            _mediaType = mediaType;
        }

        /// <summary>
        /// Two sources are equal when origin, media type and live address all match; the host is
        /// not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            MediaSourceImpl lhs = obj as MediaSourceImpl;
            if ((object)lhs == null)
            {
                return false;
            }
            return _origin == lhs._origin && _mediaType == lhs._mediaType && _liveAddress == lhs._liveAddress;
        }

        public override int GetHashCode()
        {
            return unchecked(((_origin?.GetHashCode() ?? 0) * 31 + (_mediaType?.GetHashCode() ?? 0)) * 31 + (_liveAddress?.GetHashCode() ?? 0));
        }

        #region IMediaSource Members

        public string LiveAddress
        {
            get { return _liveAddress; }
        }
        #endregion

        #region INamedComponent Members
        public virtual String Name
        {
            get { return _origin; }
        }
        #endregion

        #region IMediaArchive Members

        public string OriginalAccessPoint
        {
            get { return _origin; }
        }

        public ISourceToMonitorBinding BindToMonitor(IMonitorContainer monitorContainer, int viewport)
        {
            return new SourceToMonitorBinding(monitorContainer, viewport, LiveAddress);
        }

        public IMediaSourceGroup CreateGroup(IMonitorContainer monitorContainer, bool multithreaded)
        {
            return CreateGroup(monitorContainer, new JitterBufferParams(), multithreaded);
        }

        public IMediaSourceGroup CreateGroup(IMonitorContainer monitorContainer, JitterBufferParams ps, bool multithreaded)
        {
            return new MediaSourceGroup(monitorContainer, ps, multithreaded);
        }

        /// <summary>
        /// The group must be a MediaSourceGroup as made by CreateGroup; for any other
        /// IMediaSourceGroup the cast yields null.
        /// </summary>
        public ISourceToMonitorBinding JoinGroup(IMediaSourceGroup sourceGroup, int viewport, BindingSettings settings)
        {
            return new MediaSourceGroupBinding(sourceGroup as MediaSourceGroup, viewport, LiveAddress, this, settings);
        }

        public IArchiveIterator CreateArchiveIterator(IArchiveDataSource archive, TimeRange range)
        {
            return CreateArchiveIterator(new IArchiveDataSource[] { archive }, range);
        }

        /// <summary>
        /// Archives that have no storage source for this media source are skipped silently. If none
        /// remains, the result is null rather than an empty iterator, so callers must check for
        /// null.
        /// </summary>
        public IArchiveIterator CreateArchiveIterator(IEnumerable<IArchiveDataSource> archives, TimeRange range)
        {
            List<Robust<StorageSource>> storages = new List<Robust<StorageSource>>();
            foreach (IArchiveDataSource archive in archives)
            {
                Robust<StorageSource> storageSource;
                if (TryGetStorageSource(archive as IArchiveDataSourceImpl, out storageSource))
                {
                    storages.Add(storageSource);
                }
            }

            if (storages.Count > 0)
            {
                return new ArchiveIterator(storages, range);
            }

            return null;
        }

        /// <summary>
        /// A missing storage source gives an empty array. The range is sent as POSIX strings, and
        /// the gap is sent as whole milliseconds truncated to int, so a gap of 1.9 ms becomes 1.
        /// </summary>
        public IEnumerable<TimeRange> QueryArchive(IArchiveDataSource archive, TimeRange range, int limit,
                                                   TimeSpan minimalGap)
        {
            Robust<StorageSource> srcSource;
            if (TryGetStorageSource(archive as IArchiveDataSourceImpl, out srcSource))
            {
                // Starts empty and is replaced only inside the callback, so an empty list is
                // returned when the callback does not assign it.
                List<TimeRange> history = new List<TimeRange>();
                srcSource.ExecuteMethod(
                    src =>
                    {
                        string begin = range.Begin.ToPosixString();
                        string end = range.End.ToPosixString();
                        Interval[] storageSegments;
                        src.GetHistory(begin, end, limit, (int) minimalGap.TotalMilliseconds, out storageSegments);
                        if (storageSegments.Length == 0)
                        {
                            Log.Debug("GetHistory returned empty interval array for {0}", archive.Name);
                        }
                        history = CorbaToTimeRangeList(storageSegments);
                    }
                    );
                return history;
            }

            return new TimeRange[0];
        }

        /// <summary>
        /// Builds the union of the intervals from all archives. Each incoming interval absorbs
        /// every accumulated interval it intersects, the others are kept, and the grown interval is
        /// appended. For example, with [10,20] and [30,40] already held, an incoming [15,35] merges
        /// both into [10,40]. The union is then sorted by begin time.
        /// </summary>
        public IEnumerable<TimeRange> QueryArchive(IEnumerable<IArchiveDataSource> archives, TimeRange range, int limit,
                                                   TimeSpan minimalGap)
        {
            List<TimeRange> intervals = new List<TimeRange>();
            foreach (IArchiveDataSource archive in archives)
            {
                IEnumerable<TimeRange> currentIntervals = QueryArchive(archive, range, limit, minimalGap);
                foreach (TimeRange currentInterval in currentIntervals)
                {
                    TimeRange mergedInterval = currentInterval;
                    // A new list is built for each incoming interval because merged entries have
                    // to be dropped from the accumulated set while that set is being enumerated.
                    List<TimeRange> intervalsCopy = new List<TimeRange>();
                    foreach (TimeRange interval in intervals)
                    {
                        if (mergedInterval.Intersects(interval))
                        {
                            mergedInterval = TimeRange.Merge(mergedInterval, interval);
                        }
                        else
                        {
                            intervalsCopy.Add(interval);
                        }
                    }
                    intervalsCopy.Add(mergedInterval);
                    intervals = intervalsCopy;
                }
            }
            intervals.Sort((lhs, rhs) => lhs.Begin < rhs.Begin ? -1 : (lhs.Begin == rhs.Begin ? 0 : 1));
            return intervals;
        }

        /// <summary>
        /// Unlike QueryArchive, this sends the range as UTC and the gap as a long, and it reports
        /// the storage's status. The status starts as AaaStorageCorbaExceptionRaised, and the
        /// caller sees that value when no storage source is found or the callback does not run.
        /// ConvertScanMode throws NotSupportedException for modes other than Events and Ticks.
        /// </summary>
        public EQueryArhiveResult QueryArchive2(IArchiveDataSource archive, EArchiveScanMode scanMode, TimeRange range,
            int limit,
            TimeSpan minimalGap, out IEnumerable<TimeRange> intervals)
        {
            List<TimeRange> history = new List<TimeRange>();
            EQueryArhiveResult queryResult = EQueryArhiveResult.AaaStorageCorbaExceptionRaised;
            Robust<StorageSource> srcSource;
            if (TryGetStorageSource(archive as IArchiveDataSourceImpl, out srcSource))
            {
                srcSource.ExecuteMethod(src => {
                    Interval[] storageSegments;
                    queryResult = ConvertHistoryResult(src.GetHistory2(ConvertScanMode(scanMode), range.Begin.ToPosixString(),
                        range.End.ToPosixString(), limit, (long)minimalGap.TotalMilliseconds, out storageSegments));
                    history = CorbaToTimeRangeList(storageSegments);
                    });
            }
            intervals = history;
            return queryResult;
        }

        /// <summary>
        /// Merges intervals the same way as the multi-archive QueryArchive but leaves them
        /// unsorted. The returned status is that of the last archive queried; with no archives it
        /// is AaaStorageCorbaExceptionRaised and the list is empty.
        /// </summary>
        public EQueryArhiveResult QueryArchive2(IEnumerable<IArchiveDataSource> archives, EArchiveScanMode scanMode,
            TimeRange range, int limit, TimeSpan minimalGap, out IEnumerable<TimeRange> intervals)
        {
            List<TimeRange> newIntervals = new List<TimeRange>();
            EQueryArhiveResult result = EQueryArhiveResult.AaaStorageCorbaExceptionRaised;
            foreach (IArchiveDataSource archive in archives)
            {
                IEnumerable<TimeRange> currentIntervals;
                result = QueryArchive2(archive, scanMode, range, limit, minimalGap, out currentIntervals);
                foreach (TimeRange currentInterval in currentIntervals)
                {
                    TimeRange mergedInterval = currentInterval;
                    List<TimeRange> intervalsCopy = new List<TimeRange>();
                    foreach (TimeRange interval in newIntervals)
                    {
                        if (mergedInterval.Intersects(interval))
                        {
                            mergedInterval = TimeRange.Merge(mergedInterval, interval);
                        }
                        else
                        {
                            intervalsCopy.Add(interval);
                        }
                    }
                    intervalsCopy.Add(mergedInterval);
                    newIntervals = intervalsCopy;
                }
            }
            intervals = newIntervals;
            return result;
        }

        /// <summary>
        /// The range's DateTime ticks are converted to milliseconds since 1900-01-01 with no
        /// time-zone adjustment. Each returned value is converted back the same way at 10000 ticks
        /// per millisecond, so 86,400,000 maps to 1900-01-02 00:00.
        /// </summary>
        public IEnumerable<DateTime> QueryCalendar(IArchiveDataSource archive, TimeRange range)
        {
            List<DateTime> result = new List<DateTime>();
            Robust<StorageSource> srcSource;
            if (!TryGetStorageSource(archive as IArchiveDataSourceImpl, out srcSource))
            {
                return result;
            }
            srcSource.ExecuteMethod(src =>
            {
                long[] calendar;

                DateTime epoch = new DateTime(1900, 1, 1);
                TimeSpan beginTs = new TimeSpan(range.Begin.Ticks - epoch.Ticks);
                TimeSpan endTs = new TimeSpan(range.End.Ticks - epoch.Ticks);

                src.GetCalendar((long)beginTs.TotalMilliseconds,
                    (long)endTs.TotalMilliseconds, out calendar);

                for (int i = 0; i < calendar.Length; i++)
                {
                    long day = epoch.Ticks + 10000L * calendar[i];
                    result.Add(new DateTime(day));
                }
            }
            );
            
            return result;
        }

        /// <summary>
        /// Days from all archives are concatenated in archive order, so the same day can appear
        /// once for each archive that returns it.
        /// </summary>
        public IEnumerable<DateTime> QueryCalendar(IEnumerable<IArchiveDataSource> archives, TimeRange range)
        {
            List<DateTime> result = new List<DateTime>();
            foreach (IArchiveDataSource archive in archives)
            {
                IEnumerable<DateTime> calendar = QueryCalendar(archive, range);
                result.AddRange(calendar);
            }
            return result;
        }

        /// <summary>
        /// A read-only stream over an export file that removes the file when disposed.
        /// FileShare.None keeps other openers out while the stream is open.
        /// </summary>
        private class TempFileStream : FileStream
        {
            private string fileName;
            public TempFileStream(string sFileName)
                    : base(sFileName, FileMode.Open, FileAccess.Read, FileShare.None)
            {
                fileName = sFileName;
            }
            protected override void Dispose(bool disposing)
            {
                // The base dispose runs first so the handle is closed before the delete. A delete
                // that fails, or a repeated dispose that finds no file, is ignored.
                base.Dispose(disposing);
                try
                {
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
                catch
                {
                    // Уже не существует - не страшно
                }
            }
        }

        /// <summary>
        /// Both outputs are zero when no storage source is found. The storage reports duration in
        /// whole seconds, so a value of 90 becomes 1 minute 30 seconds.
        /// </summary>
        public void QueryArchiveSize(IArchive archive, TimeRange range, out long size, out TimeSpan duration)
        {
            long sz = 0;
            long dur = 0;

            Robust<StorageSource> srcSource;
            if (TryGetStorageSource(archive as IArchiveDataSourceImpl, out srcSource))
            {
                srcSource.ExecuteMethod(
                    src =>
                    {
                        string b = range.Begin.ToPosixString();
                        string e = range.End.ToPosixString();
                        src.GetSize(b, e, out sz, out dur);
                    }
                    );
            }

            size = sz;
            duration = TimeSpan.FromSeconds(dur);
        }

        #endregion

        #region Export implementation
        public void Export(IMonitorContainer monitor, IDictionary<string, object> exportTunes, out Stream stream,
            out string mimeType)
        {
            Export(null, monitor, exportTunes, out stream, out mimeType);
        }

        /// <summary>
        /// When exportTunes has no FILE_NAME, a new temporary file is created and its name is added
        /// to the caller's dictionary, where the overridden Export can read it. If that export
        /// throws, the file is deleted, even a caller-supplied one, and the exception is rethrown.
        /// Otherwise the returned stream owns the file and deletes it when closed.
        /// </summary>
        public virtual void Export(IArchiveDataSource archive, IMonitorContainer monitor, IDictionary<string, object> exportTunes,
            out Stream stream, out string mimeType)
        {
            string sFileName = null;
            if (!exportTunes.ContainsKey("FILE_NAME"))
            {
                sFileName = Path.GetTempFileName();
                exportTunes.Add("FILE_NAME", sFileName);
            }
            else
            {
                sFileName = (string)exportTunes["FILE_NAME"];
            }

            try
            {
                Export(archive, monitor, exportTunes, out mimeType);
            }
            catch
            {
                File.Delete(sFileName);
                throw;
            }

            stream = new TempFileStream(sFileName);
        }

        public void Export(IMonitorContainer monitor, IDictionary<string, object> exportTunes, out string mimeType)
        {
            Export(null, monitor, exportTunes, out mimeType);
        }

        /// <summary>
        /// The default export produces nothing and sets a null MIME type; the stream wrapper still
        /// opens the empty temporary file.
        /// </summary>
        public virtual void Export(IArchiveDataSource archive, IMonitorContainer monitor, IDictionary<string, object> exportTunes, out string mimeType)
        {
            mimeType = null;
        }
        #endregion

        #region Helpful methods
        /// <summary>
        /// Looks up storage by the live address; GrabberChannel overrides this to use its channel
        /// access point instead.
        /// </summary>
        protected virtual bool TryGetStorageSource(IArchiveDataSourceImpl archive, out Robust<StorageSource> storageSource)
        {
            return archive.TryGetStorageSource(LiveAddress, out storageSource);
        }

        /// <summary>
        /// Only Events and Ticks have a storage counterpart; any other mode throws
        /// NotSupportedException.
        /// </summary>
        private static HistoryScanMode ConvertScanMode(EArchiveScanMode mode)
        {
            switch (mode)
            {
                case EArchiveScanMode.Events:
                    return HistoryScanMode.Events;
                case EArchiveScanMode.Ticks:
                    return HistoryScanMode.Ticks;
            }

            throw new NotSupportedException($"EArchiveScanMode <{mode}> not supported");
        }

        /// <summary>
        /// Maps the three known storage statuses one to one; any other value throws
        /// NotSupportedException.
        /// </summary>
        private static EQueryArhiveResult ConvertHistoryResult(HistoryResult result)
        {
            switch (result)
            {
                case HistoryResult.AaaStorageCorbaExceptionRaised:
                    return EQueryArhiveResult.AaaStorageCorbaExceptionRaised;
                case HistoryResult.NoDataDisplayed:
                    return EQueryArhiveResult.NoDataDisplayed;
                case HistoryResult.NotFullResultDueToTimeout:
                    return EQueryArhiveResult.NotFullResultDueToTimeout;
            }

            throw new NotSupportedException($"HistoryResult <{result}> not supported");
        }

        /// <summary>
        /// Each interval's begin and end are milliseconds since 1900-01-01, and multiplying by
        /// 10000 turns them into ticks. For example, a begin of 3,600,000 becomes 1900-01-01 01:00.
        /// </summary>
        private List<TimeRange> CorbaToTimeRangeList(Interval[] cIntervals)
        {
            List<TimeRange> intervals = new List<TimeRange>();
            long epoch = new DateTime(1900, 1, 1).Ticks;
            for (int i = 0; i < cIntervals.Length; i++)
            {
                long tsBegin = epoch + 10000L*cIntervals[i].beginTime;
                long tsEnd = epoch + 10000L*cIntervals[i].endTime;
                intervals.Add(new TimeRange(new DateTime(tsBegin), new DateTime(tsEnd)));
            }
            return intervals;
        }
        #endregion
    }
}
