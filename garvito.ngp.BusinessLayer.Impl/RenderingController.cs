/*
 * Adapts a single monitor binding to IPlaybackController. Live, archive and disconnect calls go
 * straight to the base binding's Do methods, and the binding reports itself as its own playback
 * controller.
 */
namespace garvito.ngp.BusinessLayer.Impl {
    using garvito.ngp.mmss.Monitor;


    internal class RenderingController : SourceToMonitorBinding, IPlaybackController {
        #region Constructors

        public RenderingController(IMonitorContainer monitorContainer, int viewport, string liveAddress) 
            : base(monitorContainer, viewport, liveAddress) {
        }

        #endregion


        #region Methods

        /// <summary>
        /// Passes null to DoConnectLive for a live connection of this single binding.
        /// </summary>
        public void ConnectLive() {
            DoConnectLive(null);
        }

        public void ConnectArchive(IArchiveIterator archiveIterator) {
            DoConnectArchive(archiveIterator);
        }

        public void Disconnect() {
            DoDisconnect(true);
        }
        #endregion


        #region Implementation of IPlaybackController

        public override IPlaybackController PlaybackController {
            get {
                return this;
            }
        }

        #endregion
    }
}
