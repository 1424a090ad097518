/*
 * Declares a camera as a device component. It exposes equipment, five grabber channels and a zone,
 * along with its archives and a default archive. It also offers typed providers for VMDA-style
 * sources and for detectors. The factory methods create export controllers, time compressors and
 * track history readers; each takes a monitor container and either one archive or a sequence of
 * archives. Archive binding changes and archive state changes are raised as events.
 */
using System;
using System.Collections.Generic;

using garvito.ngp.mmss.iface;
using garvito.ngp.mmss.Monitor;

using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.mmss;

namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////

	public interface IVideoComponent : IDeviceComponent
	{
		IEquipmentHolder Equipment
		{
			get;
		}
		/// <summary>
		/// Default, high- and low-quality channels, and two auxiliary raw channels, are separate
		/// read-only getters.
		/// </summary>
		IGrabberChannel DefaultVideoChannel
		{
			get;
		}
		IGrabberChannel HighQualityVideoChannel
		{
			get;
		}
		IGrabberChannel LowQualityVideoChannel
		{
			get;
		}
		IGrabberChannel HighQualityAuxillaryRawVideoChannel
		{
			get;
		}
		IGrabberChannel LowQualityAuxillaryRawVideoChannel
		{
			get;
		}
		IZone Zone
		{
			get;
		}

        IEnumerable<IArchive> Archives { get; }
        event EventHandler<ArchiveBindingChangedEventArgs> ArchivesCollectionChanged;

        /// <summary>
        /// Six providers share the IVmdaSource type and differ only in which source set they hold.
        /// Each can look up a source by name via ITypedContainer.
        /// </summary>
        ITypedServiceProvider<IVmdaSource> VmdaSources { get; }
        ITypedServiceProvider<IVmdaSource> VolumeSources { get; }
        ITypedServiceProvider<IVmdaSource> HumanBoneSources { get; }
		ITypedServiceProvider<IVmdaSource> MaskSources { get; }
        ITypedServiceProvider<IVmdaSource> TemperatureMatrixSources { get; }
        ITypedServiceProvider<IVmdaSource> DepthMaskSources { get; }
		ITypedServiceProvider<IDetector2> Detectors { get; }
		IArchive DefaultArchive { get; set; }

        /// <summary>
        /// This obsolete overload also takes a microphone; the current overloads take one archive
        /// or a sequence of archives.
        /// </summary>
        [Obsolete]
        IExportController CreateExportController(IArchiveDataSource archive, IMonitorContainer monitor,
            IMicrophone microphone, IDictionary<string, object> exportTunes);
        IExportController CreateExportController(IArchiveDataSource archive, IMonitorContainer monitor,
            IDictionary<string, Object> exportTunes);
        IExportController CreateExportController(IEnumerable<IArchiveDataSource> archives, IMonitorContainer monitor,
            IDictionary<string, Object> exportTunes);

		/// <summary>
		/// ArchiveStateChanged reports changes to this value.
		/// </summary>
		ArchiveState CurrentArchiveState { get; }
		event EventHandler<ArchiveStateEventArgs> ArchiveStateChanged;

	    /// <summary>
	    /// Returns the ITimeCompressorController that exposes this camera, archive and VMDA source.
	    /// maxObjects is unsigned, so it cannot be negative.
	    /// </summary>
	    ITimeCompressorController CreateTimeCompressor(IMonitorContainer monitor, DateTime startingPoint, DateTime stopTime,
	        UInt32 maxObjects, IArchiveDataSource archive, IVmdaSource vmdaSource, TrackId[] trackIds);

	    IVmdaTrackHistoryReader CreateVmdaTrackHistoryReader(IMonitorContainer monitor,
	        IArchiveDataSource archive, IVmdaSource vmdaSource);

	    /// <summary>
	    /// Matches the overload above, but takes a sequence of archives that the reader exposes as
	    /// its Archives list.
	    /// </summary>
	    IVmdaTrackHistoryReader CreateVmdaTrackHistoryReader(IMonitorContainer monitor,
	        IEnumerable<IArchiveDataSource> archives, IVmdaSource vmdaSource);
	}
	
	////////////////////////////////////////////////////////////////////////////////
}
