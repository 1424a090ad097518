/*
 * Per-endpoint video statistics carried by an event. SEndpointFrameStreamStatistics holds bitrate,
 * frame rate and stream type. SEndpointsFrameSizeStatistics holds frame width and height.
 * SEndpointStatistics pairs one of each, and EndpointStatisticsEventArgs carries a sequence of
 * these pairs. The two inner structs cannot change once built, while the pair and the event data
 * let their parts be replaced.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer
{
    /// <summary>
    /// A default instance has a null EndpointName and zero for every number.
    /// </summary>
    public struct SEndpointFrameStreamStatistics
    {
        private readonly string _endpointName;
        private readonly long _bitrate;
        private readonly float _fps;
        private readonly int _streamType;

        public string EndpointName
        {
            get { return _endpointName; }
        }

        public long Bitrate
        {
            get { return _bitrate; }
        }

        public float FPS
        {
            get { return _fps; }
        }

        public int StreamType
        {
            get { return _streamType; }
        }

        public SEndpointFrameStreamStatistics(string endpointName, long bitrate, float fps, int streamType)
        {
            _endpointName = endpointName;
            _bitrate = bitrate;
            _fps = fps;
            _streamType = streamType;
        }
    }

    public struct SEndpointsFrameSizeStatistics
    {
        private readonly string _endpointName;

        public string EndpointName
        {
            get { return _endpointName; }
        }

        private readonly int _width;

        public int Width
        {
            get { return _width; }
        }

        private readonly int _height;

        public int Height
        {
            get { return _height; }
        }

        public SEndpointsFrameSizeStatistics(string endpointName, int width, int height)
        {
            _endpointName = endpointName;
            _width = width;
            _height = height;
        }
    }

    /// <summary>
    /// Being a struct, a value read from Statistics is a copy, so changing its parts does not
    /// change the element held in the sequence.
    /// </summary>
    public struct SEndpointStatistics
    {
        private SEndpointFrameStreamStatistics _streamStatistics;

        public SEndpointFrameStreamStatistics StreamStatistics
        {
            get { return _streamStatistics; }
            set { _streamStatistics = value; }
        }

        private SEndpointsFrameSizeStatistics _sizeStatistics;

        public SEndpointsFrameSizeStatistics SizeStatistics
        {
            get { return _sizeStatistics; }
            set { _sizeStatistics = value; }
        }

        /// <summary>
        /// Each part keeps its own EndpointName; the constructor stores both as given without
        /// comparing them.
        /// </summary>
        public SEndpointStatistics(SEndpointFrameStreamStatistics streamStatistics,
                                   SEndpointsFrameSizeStatistics sizeStatistics)
        {
            _streamStatistics = streamStatistics;
            _sizeStatistics = sizeStatistics;
        }
    }

    public class EndpointStatisticsEventArgs : EventArgs
    {
        private IEnumerable<SEndpointStatistics> _statistics;
        public IEnumerable<SEndpointStatistics> Statistics
        {
            get { return _statistics; }
            set { _statistics = value; }
        }

        /// <summary>
        /// Stores the sequence reference as given without copying or enumerating it, so a lazy
        /// sequence is evaluated only when a handler iterates it.
        /// </summary>
        public EndpointStatisticsEventArgs(IEnumerable<SEndpointStatistics> statistics)
        {
            Statistics = statistics;
        }
    }
}
