/*
 * Declares the archive and live-view contract for media sources. IMediaArchive covers iterators,
 * interval and calendar queries, and export. Each method comes in a single-archive overload and a
 * matching overload that takes a sequence of archives. IMediaSource adds live viewing: a live
 * address, binding to a monitor viewport, and grouped playback. IMediaSourceGroup ties a group to
 * its monitor container and iterates archives over a time range.
 */
using System;
using System.IO;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.mmss.Monitor;

namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////

	public interface IMediaArchive
	{
        IArchiveIterator CreateArchiveIterator(IArchiveDataSource archive, TimeRange range);
        IArchiveIterator CreateArchiveIterator(IEnumerable<IArchiveDataSource> archives, TimeRange range);

        IEnumerable<TimeRange> QueryArchive(IArchiveDataSource archive, TimeRange range, int limit, TimeSpan minimalGap);
        IEnumerable<TimeRange> QueryArchive(IEnumerable<IArchiveDataSource> archives, TimeRange range, int limit, TimeSpan minimalGap);

        /// <summary>
        /// Unlike QueryArchive, this takes a scan mode and returns an EQueryArhiveResult status.
        /// The intervals come back through the out parameter.
        /// </summary>
        EQueryArhiveResult QueryArchive2(IArchiveDataSource archive, EArchiveScanMode scanMode, TimeRange range, int limit, TimeSpan minimalGap, out IEnumerable<TimeRange> intervals);
        EQueryArhiveResult QueryArchive2(IEnumerable<IArchiveDataSource> archives, EArchiveScanMode scanMode, TimeRange range, int limit, TimeSpan minimalGap, out IEnumerable<TimeRange> intervals);

        IEnumerable<DateTime> QueryCalendar(IArchiveDataSource archive, TimeRange range);
        IEnumerable<DateTime> QueryCalendar(IEnumerable<IArchiveDataSource> archives, TimeRange range);

        /// <summary>
        /// One form returns a Stream together with its MIME type; the other returns only the MIME
        /// type.
        /// </summary>
        void Export(IMonitorContainer monitor, IDictionary<string, Object> exportTunes, out Stream stream , out string mimeType);
        void Export(IMonitorContainer monitor, IDictionary<string, Object> exportTunes, out string mimeType);

        void Export(IArchiveDataSource archive, IMonitorContainer monitor, IDictionary<string, Object> exportTunes, out Stream stream, out string mimeType);
        void Export(IArchiveDataSource archive, IMonitorContainer monitor, IDictionary<string, Object> exportTunes, out string mimeType);
        /// <summary>
        /// Marked Obsolete, so any call produces a compiler warning.
        /// </summary>
        [Obsolete]
		void QueryArchiveSize(IArchive archive, TimeRange range, out  long size, out  TimeSpan duration);
	};

	////////////////////////////////////////////////////////////////////////////////

	public interface IMediaSource : IMediaArchive
	{
        string LiveAddress { get; }
        /// <summary>
        /// The returned binding is IDisposable, so the caller owns it and disposes it.
        /// </summary>
        ISourceToMonitorBinding BindToMonitor(IMonitorContainer monitorContainer, int viewport);

        IMediaSourceGroup CreateGroup(IMonitorContainer container, bool multithreaded);
        /// <summary>
        /// The only difference from the other CreateGroup overload is the explicit jitter buffer
        /// parameters.
        /// </summary>
        IMediaSourceGroup CreateGroup(IMonitorContainer container, JitterBufferParams jitterParams, bool multithreaded);
        /// <summary>
        /// Returns the same disposable binding type as BindToMonitor, placed at the given viewport.
        /// </summary>
        ISourceToMonitorBinding JoinGroup(IMediaSourceGroup sourceGroup, int monitorContrainerViewport, BindingSettings settings);
	};

    ////////////////////////////////////////////////////////////////////////////////

    public interface IMediaSourceGroup : IDisposable
    {
        IMonitorContainer MonitorContainer { get; }

        IArchiveIterator CreateArchiveIterator(TimeRange range);
    }
}
