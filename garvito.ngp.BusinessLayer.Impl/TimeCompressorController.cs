/*
 * Drives time-compressed playback of archived video together with VMDA data on a monitor. The
 * constructor resolves the storage IOR of the camera's archived channel. It then asks the monitor
 * to compress the VMDA storage for the given interval and optional tracks, which yields the
 * _compressed endpoint, and prepares an archive group. SetRenderingParams configures the video and
 * VMDA ports and, on its first successful call, connects both to that endpoint; Pause, Resume and
 * AdvanceFrame act on the group. Dispose disconnects the ports, destroys the group and releases
 * the compressor, once only. Port and connection state is guarded by _lockThis.
 */
using System;
using System.Linq;
using omg.org.CORBA;

using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.mmss.Monitor;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl;
using garvito.ru.MMSS;
using garvito.ru.MMSS.MonitorR;
using PortParams = garvito.ru.MMSS.MonitorR.PortParams;


namespace garvito.ngp.BusinessLayer.Impl
{    
    internal class TimeCompressorController : ITimeCompressorController
    {
        /// <summary>
        /// Port indexes on the monitor, defaulting to 0 for video and 1 for VMDA; the five-argument
        /// SetRenderingParams may change them.
        /// </summary>
        private int _portVideo = 0;
        private IVideoComponent _camera = null;
        private IMonitorContainer _monitor = null;
        private DateTime _startingPoint;
        private DateTime _stopTime;
        private UInt32 _maxObjects = 0;
        private IArchiveDataSourceImpl _archive = null;
        private VmdaSource _vmdaSource = null;
        private int _portVmda = 1;
        /// <summary>
        /// Stays empty when the archive holds neither camera channel or has no storage source for
        /// it.
        /// </summary>
        private string _storageIOR = String.Empty;
        /// <summary>
        /// Endpoint returned by CompressByIOR; it stays null when the VMDA storage source is not
        /// found, and SetRenderingParams then only logs an error.
        /// </summary>
        private Endpoint _compressed;
        private Robust<ArchiveGroup> _group;
        /// <summary>
        /// Set once both ports are connected to _compressed, so later SetRenderingParams calls only
        /// update port parameters.
        /// </summary>
        private bool _addedToMonitor = false;
        private bool _disposed = false;
        private TrackId[] _trackIds = null;
        
        private Object _lockThis = new Object();

        public TimeCompressorController(
            IVideoComponent camera,
            IMonitorContainer monitor,
            DateTime startingPoint,
            DateTime stopTime,
            UInt32 maxObjects,
            IArchiveDataSource archive,
            IVmdaSource vmdaSource,
            TrackId[] trackIds)
        {
            _camera = camera;
            _monitor = monitor;
            _startingPoint = startingPoint;
            _stopTime = stopTime;
            _maxObjects = maxObjects;
            // An archive of any other implementation turns into null through the cast before
            // GuardBl.ArgumentNotNull checks it.
            _archive = GuardBl.ArgumentNotNull(archive as IArchiveDataSourceImpl, "archive");
            _vmdaSource = GuardBl.ArgumentNotNull(vmdaSource, "vmdaSource") as VmdaSource;
            _trackIds = trackIds;

            // Init runs first and raises TimeCompressorError on failure, so a failed construction
            // never reaches InitGroup.
            Init();
            InitGroup();
        }

        public IVideoComponent Camera
        {
            get { return _camera; }
        }

        public IArchiveDataSource Archive
        {
            get { return _archive; }             
        }

        public IVmdaSource VmdaSource
        {
            get { return _vmdaSource; }  
        }

        public int VideoPort
        {
            get
            {
                lock (_lockThis)
                {
                    return _portVideo;
                }
            }
        }

        public int VmdaPort
        {
            get
            {
                lock (_lockThis)
                {
                    return _portVmda;
                }
            }
        }

        public void Resume()
        {
            // Pause passes 0 and Resume passes 1 as the first speed argument, both with 1 as the
            // second; group failures are rethrown as MonitorError.
            _group.ExecuteMethod(
                delegate(ArchiveGroup g)
                {
                    g.SetPlaybackSpeed((Int16)1, (Int16)(1));
                },
                WrapToMonitorError);
        }

        public void Pause()
        {
            _group.ExecuteMethod(
                delegate(ArchiveGroup g)
                {
                    g.SetPlaybackSpeed((Int16)0, (Int16)(1));
                },
                WrapToMonitorError);
        }

        public void AdvanceFrame()
        {
            _group.ExecuteMethod(
                delegate(ArchiveGroup g)
                {
                    g.Advance();
                },
                WrapToMonitorError);
        }

        // подключаем канал видео и канал для вмда к точке воспроизведения сохраненного трека
        public void SetRenderingParams(int width, int height, int texture)
        {
            lock (_lockThis)
            {
                if (_compressed != null)
                {
                    _group.ExecuteMethod(
                        delegate(ArchiveGroup g)
                        {
                            // The video port gets composite render-to-texture parameters built
                            // from the storage IOR, and the VMDA port gets app data naming the
                            // video port; both are reapplied on every call.
                            _monitor.Controller.SetPortParams(_portVideo, MakeCompositeParams(width, height, texture), ENetworkTransport.IPTP_NONE);
                            _monitor.Controller.SetPortParams(_portVmda, MakeVmdaParams(), ENetworkTransport.IPTP_NONE);

                            if (!_addedToMonitor)
                            {
                                // Both ports connect to the same compressed endpoint, passed as
                                // its stringified object reference.
                                g.AddByObjref(new ConnectByObjref[] {
                                    new ConnectByObjref(_portVideo, new EndpointRef(String.Empty, OrbServices.GetSingleton().object_to_string(_compressed)), 0),
                                    new ConnectByObjref(_portVmda, new EndpointRef(String.Empty, OrbServices.GetSingleton().object_to_string(_compressed)), 0)});

                                _addedToMonitor = true;
                            }
                        },
                        WrapToMonitorError);
                }
                else
                {
                    Log.Error("TimeCompressorController.SetRenderingParams: can't set rendering params because the _compressed is null");
                }
            }
        }

        public void SetRenderingParams(int width, int height, int texture, int videoPort, int vmdaPort)
        {
            lock (_lockThis)
            {
                // Equal ports are rejected before any state changes.
                if (videoPort == vmdaPort)
                {
                    throw new ArgumentException("The video port must differ from the VMDA port.");
                }

                // Changing either port after a connection disconnects the old ports first, using
                // the old indexes because they are overwritten only afterwards. It also clears the
                // flag so the nested call reconnects. Disconnect and the nested call take
                // _lockThis again, which succeeds because C# monitor locks are reentrant.
                if (_addedToMonitor && (videoPort != _portVideo || vmdaPort != _portVmda))
                {
                    Disconnect();
                    _addedToMonitor = false;
                }

                _portVideo = videoPort;
                _portVmda = vmdaPort;
                SetRenderingParams(width, height, texture);
            }
        }

        /// <summary>
        /// Lets TimeCompressorError pass as is and wraps any other exception in one, keeping it as
        /// the inner exception.
        /// </summary>
        private void Init()
        {
            try
            {
                TryInit();
            }
            catch (TimeCompressorError tce)
            {
                throw tce;
            }
            catch (System.Exception e)
            {
                throw new TimeCompressorError(e.Message, e);
            }
        }

        private void TryInit()
        {
            // The high-quality channel is preferred; the low-quality one is used only when the
            // archive lacks the high one.
            IGrabberChannel channel = getChannelForArchive(_camera, _archive);
            Robust<garvito.ru.MMSS.StorageSource> storageSource;
            if (channel != null && _archive.TryGetStorageSource(channel.ChannelAccessPoint, out storageSource))
            {
                storageSource.ExecuteMethod(
                    delegate(garvito.ru.MMSS.StorageSource s)
                    {
                        _storageIOR = OrbServices.GetSingleton().object_to_string(s);
                    },
                    delegate(Exception e)
                    {
                        // A NullReferenceException from the storage source is reported as
                        // StorageNotFound; anything else is rethrown.
                        if (e is NullReferenceException)
                        {
                            throw new StorageNotFound();
                        }
                        else
                        {
                            throw e;
                        }
                    });
            }

            Robust<garvito.ru.MMSS.StorageSource> vsa;
            if (_archive.TryGetStorageSource(_vmdaSource.LiveAddress, out vsa))
            {
                vsa.ExecuteMethod(
                    delegate(garvito.ru.MMSS.StorageSource s)
                    {
                        // Track ids become TrackData with POSIX-string interval bounds; without
                        // track ids the compressor receives null.
                        var tracks = _trackIds == null ? null : _trackIds.Select(track => new TrackData { Id = track.Id, IntervalStart = Utils.ToPosixString(track.Range.Begin), IntervalEnd = Utils.ToPosixString(track.Range.End) }).ToArray();
                        _compressed = _monitor.CompressByIOR(
                                            s,
                                            _storageIOR,
                                            _maxObjects,
                                            _startingPoint,
                                            _stopTime,
                                            tracks);
                    },
                    delegate(Exception e)
                    {
                        // Same mapping as for the video storage, but here the original message is
                        // kept.
                        if (e is NullReferenceException)
                        {
                            throw new StorageNotFound(e.Message);
                        }
                        else
                        {
                            throw e;
                        }
                    });
            }
        }

        /// <summary>
        /// Returns null when the archive lists neither of the camera's channels.
        /// </summary>
        private IGrabberChannel getChannelForArchive(IVideoComponent camera, IArchiveDataSource archiveDataSource)
        {
            var ext0 = archiveDataSource.GetAllChannels();
            if (ext0.Contains(camera.HighQualityVideoChannel.ChannelAccessPoint))
            {
                return camera.HighQualityVideoChannel;
            }
            else if (ext0.Contains(camera.LowQualityVideoChannel.ChannelAccessPoint))
            {
                return camera.LowQualityVideoChannel;
            }
            return null;
        }

        private PortParams.Params MakeCompositeParams(int width, int height, int texture)
        {
            PortParams.Params _params = new PortParams.Params();
            _params.SetComposite(new PortParams.CompositeVideoRenderToTexture
                           {
                               videoStorageSourceIOR = _storageIOR,
                               videoStorageSourceAccessPoint = String.Empty,
                               vrt = new PortParams.VideoRenderToTexture(width, height, texture, true, PortParams.EStream.esMain)
                           });

            return _params;
        }

        PortParams.Params MakeVmdaParams()
        {
            PortParams.AppData data = new PortParams.AppData();
            // The app data carries a four-character code built from T, C, O, M and names the video
            // port as its main port.
            data.magic = Utils.MakeFourcc('T', 'C', 'O', 'M');
            data.mainPortIndex = _portVideo;

            PortParams.Params _params = new PortParams.Params();
            _params.SetAppData(data);

            return _params;
        }

        private void WrapToMonitorError(Exception innerError)
        {
            throw new MonitorError(innerError);
        }

        // Disconnects both the video and the VMDA  
        private void Disconnect()
        {
            // Sends both current ports with empty endpoint references to the monitor's
            // Disconnected handle; any failure is ignored, so Dispose and port changes carry on.
            lock (_lockThis)
            {
                ConnectByObjref[] conAsg = new ConnectByObjref[2];
                conAsg[0].portIndex = _portVideo;
                conAsg[0].sourceEndpoint = new EndpointRef(string.Empty, string.Empty);

                // for VMDA
                conAsg[1].portIndex = _portVmda;
                conAsg[1].sourceEndpoint = new EndpointRef(string.Empty, string.Empty);

                try
                {
                    _monitor.Controller.Disconnected.AddByObjref(conAsg);
                }
                catch 
                {
                }
            }
        }

        private void InitGroup()
        {
            // The Robust wrapper holds a factory delegate that creates the group from the monitor
            // controller; DestroyGroup and the playback methods reach the group through
            // ExecuteMethod.
            _group = new Robust<ArchiveGroup>(
                delegate()
                {
                    return _monitor.Controller.CreateArchiveGroup(false);
                });
        }

        private void DestroyGroup()
        {
            _group.ExecuteMethod(
                delegate(ArchiveGroup g)
                {
                    g.Destroy();
                });
        }

        public void Dispose()
        {
            lock (_lockThis)
            {
                // Repeated calls return at once; the order is disconnect ports, destroy group,
                // then release the compressor if one was created.
                if (_disposed) return;

                Disconnect();
                DestroyGroup();
                if (_compressed != null)
                {
                    _monitor.ReleaseTimeCompressor(_compressed);
                }

                _disposed = true;
            }
        }
    }
}
