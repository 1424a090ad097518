/*
 * Represents a camera's video channel as a media source. Archive storage is looked up by the
 * channel access point rather than the live address. The decoder access point is found on first
 * use by searching trading offers for an uncompressed video source whose resolution and frame rate
 * match the channel's. A status subscription, started by startMonitorObjectStatus and released by
 * Dispose or the finalizer, keeps Enabled in step with the Ready status. Export needs the camera
 * set through the Camera property; it builds one export context from the camera and the storage
 * name and runs an export session on the given monitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.Common;
using garvito.ngp.Component;
using garvito.ngp.mmss.Monitor;
using omg.org.CosTrading;

using ConfiguratorIface = ConfiguratorInterface;
using garvito.ngp.Common.Logging;
using garvito.ru.MMSS;
using garvito.ru.InfraServer;
using garvito.ru.MMSS.Export;
using garvito.ngp.BusinessLayer.Impl.ArchiveImpl;

using garvito.ngp.BusinessLayer.Archive;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class GrabberChannel : MediaSourceImpl, IGrabberChannel, ICameraBackReferenceSetter, IDisposable
    {
        public System.ComponentModel.ISite Site { get; set; }
        public event EventHandler Disposed;
        #region Fields

        private object _lockThis = new object();
        private bool _disposed;
        private IVideoComponent _camera;
        private string _channelAccessPoint;
        private string _friendlyName;
        private VideoSteamingDetails? _videoStreamingDetails = null;
        private string _decoderAccessPoint = String.Empty;
        private object _decoderLock = new Object();
        private bool _enabled = false;
        private EventReceiver.Subscription _statusEventSubscription;

        #endregion

        #region Public Properties
        public string ChannelAccessPoint
        {
            get { return _channelAccessPoint; }
        }

        public string FriendlyName
        {
            get { return _friendlyName; }
        }

        /// <summary>
        /// Resolved lazily under _decoderLock and then cached. An empty result is not cached, so
        /// every read repeats the trading lookup until an access point is found.
        /// </summary>
        public string DecoderAccessPoint
        {
            get
            {
                lock (_decoderLock)
                {
                    if (String.IsNullOrEmpty(_decoderAccessPoint))
                    {
                        _decoderAccessPoint = InvestigateDecoderAccessPoint(ChannelAccessPoint, Host.TradingHelper);
                    }
                    return _decoderAccessPoint;
                }
            }
        }

        /// <summary>
        /// Asks trading for uncompressed VideoSource offers fed by mediaSource, and returns empty
        /// if there are none. If the source's own streaming details are unknown, the first offer is
        /// returned. Otherwise the first offer whose resolution and frame rate both match is
        /// returned at once, and an offer whose access point contains VideoDecoder is kept as a
        /// fallback, the last one seen winning. For example, for a 25 fps source with offers
        /// [decoder D, 25 fps at another resolution, 25 fps at the same resolution], the third is
        /// returned; without it, D is returned.
        /// </summary>
        internal static string InvestigateDecoderAccessPoint(string mediaSource, ConfiguratorIface.TradingHelper trading)
        {
            var properties = new Dictionary<string, string>();
            properties["media_source"] = mediaSource;
            properties["compressed"] = "FALSE";
            Offer[] offers = trading.GetApplicationOffersByFieldsValue(ConfiguratorIface.ThOfferType.Make("VideoSource"), properties);
            // check is not supported case
            if (offers.Length == 0)
            {
                return String.Empty;
            }
            var streamingDetails = GetVideoStreamingDetails(mediaSource, trading);
            if (!streamingDetails.HasValue)
            {
                return offers[0].GetAccessPoint();
            }
            string direct_stream = String.Empty;
            foreach (Offer offer in offers)
            {
                string ap = offer.GetAccessPoint();
                if (ap.Contains("VideoDecoder"))
                {
                    direct_stream = ap;
                }
                else
                {
                    var val = GetVideoStreamingDetails(offer);
                    if (val.HasValue
                        && streamingDetails.Value.Resolution == val.Value.Resolution
                        && streamingDetails.Value.Framerate == val.Value.Framerate)
                    {
                        return ap;
                    }
                }
            }

            return direct_stream;
        }

        public VideoSteamingDetails? VideoStreamingDetails
        {
            get { return _videoStreamingDetails; }
        }
        #endregion

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        public IVideoComponent Camera
        {
            set
            {
                lock (_lockThis)
                {
                    _camera = value;
                }
            }
        }

        #region Constructor
        public GrabberChannel(
            Host host,
            string origin,
            string liveAddress,
            string channelAccessPoint,
            Offer offer)
            : base(host, origin, liveAddress, "video")
        {
            _channelAccessPoint = channelAccessPoint;
            _friendlyName = offer.GetPropertyValue("friendly_name", false) as string;
            _videoStreamingDetails = GetVideoStreamingDetails(offer);
        }
        #endregion

        #region Comparison
        /// <summary>
        /// Besides the base comparison, equality also covers the camera, the streaming details,
        /// Enabled and the disposal state. A channel therefore stops equalling a copy once its
        /// status or disposal state changes.
        /// </summary>
        public override bool Equals(object obj)
        {
            GrabberChannel lhs = obj as GrabberChannel;
            if ((object)lhs == null)
            {
                return false;
            }
            return this._channelAccessPoint == lhs._channelAccessPoint
                && this._friendlyName == lhs._friendlyName
                && object.Equals(this._videoStreamingDetails, lhs._videoStreamingDetails)
                && object.Equals(this._camera, lhs._camera)
                && this._enabled == lhs._enabled
                && this._disposed == lhs._disposed
                && base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion


        /// <summary>
        /// Re-reads fps and resolution from the channel's own VideoSource offer; if that offer is
        /// missing, the details become null.
        /// </summary>
        public void UpdateVideoStreamingDetails()
        {
            _videoStreamingDetails = GetVideoStreamingDetails(ChannelAccessPoint, Host.TradingHelper);
        }

        /// <summary>
        /// Returns null only when no VideoSource offer has this access point.
        /// </summary>
        internal static VideoSteamingDetails? GetVideoStreamingDetails(string mediaSource, ConfiguratorIface.TradingHelper trading)
        {
            Offer? videoSourceOffer = trading.GetOneApplicationOfferByAccessPoint(ConfiguratorIface.ThOfferType.Make("VideoSource"), mediaSource);
            if (!videoSourceOffer.HasValue)
            {
                Log.Debug("GetVideoStreamingDetails: can't find VideoSource offer for media source {0}. null as VideoSteamingDetails will be returned", mediaSource);
                return null;
            }
            return GetVideoStreamingDetails(videoSourceOffer.Value);
        }

        /// <summary>
        /// Never returns null: a missing fps gives 0, and a missing resolution gives the string
        /// auto.
        /// </summary>
        internal static VideoSteamingDetails? GetVideoStreamingDetails(Offer offer)
        {
            VideoSteamingDetails val = new VideoSteamingDetails();
            val.Framerate = 0;
            if (offer.ContainsProperty("fps"))
            {
                val.Framerate = offer.GetPropertyValueAs<int>("fps", false);
            }
            else
            {
                val.Framerate = 0;
            }

            if (offer.ContainsProperty("resolution"))
            {
                val.ResolutionStr = offer.GetPropertyValueAs<string>("resolution", false);
            }
            else
            {
                val.ResolutionStr = "auto";
            }
            return val;
        }
        /// <summary>
        /// Dispose releases only the subscription stored here, which is the one from the latest
        /// call.
        /// </summary>
        internal void startMonitorObjectStatus(string accessPoint)
        {
            _statusEventSubscription = _host.InfraServerEvents.Subscribe<InfraItemStatusArgs>(
                accessPoint,
                onStatusEvent);
        }

        /// <summary>
        /// обработать статус
        /// </summary>
        private void onStatusEvent(object sender, InfraItemStatusArgs arg)
        {
            // Any status other than Ready disables the channel.
            Enabled = (arg.ItemStatus.Status == EStatus.Ready);
        }

        ~GrabberChannel()
        {
            dispose(false);
        }

        /// <summary>
        /// The archive must be an IArchiveDataSourceImpl. A null archive, as passed by the
        /// overloads that take none, also fails the cast and throws InvalidCastException.
        /// </summary>
        public override void Export(IArchiveDataSource archive, IMonitorContainer monitor,
                                    IDictionary<string, object> exportTunes, out string mimeType)
        {
            List<MMContext> ctxList = new List<MMContext>();
            // Здесь нужен только storageSource, которого нет в ISupplierSource сущности.
            // Поэтому мы должны привязаться к BL-реализации и использовать методы IArchiveDataSourceImp
            IArchiveDataSourceImpl archiveImpl = archive as IArchiveDataSourceImpl;
            if (archiveImpl == null)
            {
                Log.Error("Can't cast IArchiveDataSource to IArchiveDataSourceImpl");
                throw new InvalidCastException();
            }

            Robust<StorageSource> storageSource;
            if (archiveImpl.TryGetStorageSource(ChannelAccessPoint, out storageSource))
            {
                // The context names the camera, so Camera must have been set before this call. The
                // storage source name becomes the single video source, and the context settings
                // are taken from exportTunes for the host's domain. Errors in the remote call are
                // logged and leave the list empty.
                storageSource.ExecuteMethod(
                    ss =>
                    {
                        ctxList.Add(new MMContext(
                                _camera.DisplayName,
                                _camera.DisplayId,
                                new[]
                                    {
                                        new MMSource(
                                            string.Empty,
                                            ss.Name,
                                            ESourceUsage.Video
                                            )
                                    },
                                ExportSettingsHelper.ExtractContextSettings(exportTunes, Host.Domain)
                                ));
                    }
                    ,
                    ex => Log.Error(ex, "Can't get storage source name for {0} in {1} archive", ChannelAccessPoint, archive.Name)
                    );
            }

            // An empty list ends the export without throwing and with a null MIME type; the
            // wrapping Export then opens whatever the file holds.
            if (ctxList.Count <= 0)
            {
                Log.Error(new Exception(), "Can't create MMSource for export session");
                mimeType = null;
                return;
            }

            Setting[] commonSetts = ExportSettingsHelper.ExtractCommonSettings(exportTunes, Host.Domain);
            Session exSessRef = null;
            try
            {
                exSessRef = monitor.CreateExportSession();
                exSessRef.Start(ctxList.ToArray(), commonSetts, int.MaxValue);
                // The MIME type comes from the first yielded file only; no result gives an empty
                // string, not null.
                YieldFile[] ReturnYield = exSessRef.GetResult();
                if (ReturnYield != null && ReturnYield.Length > 0)
                {
                    mimeType = ReturnYield[0].MimeType;
                }
                else
                {
                    mimeType = String.Empty;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Couldn't export data");
                throw;
            }
            finally
            {
                // The session is destroyed on every path, and failures there are swallowed so they
                // cannot hide the export's own exception.
                try
                {
                    if (exSessRef != null)
                    {
                        exSessRef.Destroy();
                    }
                }
                catch
                {
                    // Сессия могла выключится сама, ничего страшного
                }
            }
        }

        #region IDisposable
        public void Dispose()
        {
            dispose(true);
            try { GC.SuppressFinalize(this); }
            catch { }
        }

        /// <summary>
        /// The disposing flag is not consulted: the finalizer and Dispose release the same
        /// subscription, and _disposed turns later calls into no-ops.
        /// </summary>
        private void dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (_statusEventSubscription != null)
                {
                    _statusEventSubscription.Dispose();
                    _statusEventSubscription = null;
                }

                _disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Uses the same lookup as Export, so archive queries and export address the same storage.
        /// </summary>
        protected override bool TryGetStorageSource(IArchiveDataSourceImpl archive, out Robust<StorageSource> storageSource)
        {
            return archive.TryGetStorageSource(ChannelAccessPoint, out storageSource);
        }

        /// <summary>
        /// Identifies the channel by its access point rather than by the origin used in the base
        /// class.
        /// </summary>
        public override String Name
        {
            get { return _channelAccessPoint; }
        }
    }
}
