/*
 * Declares a named media source for VMDA data, identified by its supplier service, VmdaSourceType
 * and parent detector. IVmdaTrackHistoryReader pairs archives with one such source and returns a
 * track's frames.
 */
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ru.Vmda;

namespace garvito.ngp.BusinessLayer
{
	////////////////////////////////////////////////////////////////////////////////
	public interface IVmdaSource : IMediaSource, INamedComponent
	{
		string SupplierServiceName { get; }
		VmdaSourceType Type { get; }
		string ParentDetector { get; }
	}

    public interface IVmdaTrackHistoryReader
    {
        IList<IArchiveDataSource> Archives { get; }
        IVmdaSource VmdaSource { get; }
        /// <summary>
        /// Takes a uint track id and a starting time, and returns the frames as a List of
        /// FrameInfo.
        /// </summary>
        List<FrameInfo> GetTrackHistory(uint trackId, System.DateTime startingPoint);
    }    
	////////////////////////////////////////////////////////////////////////////////
}
