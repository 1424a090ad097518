namespace garvito.ngp.BusinessLayer.Impl {
    using System;

    internal class GroupPlaybackController : IPlaybackController {
        private MediaSourceGroup _sourceGroup;

        #region Constructors

        public GroupPlaybackController(MediaSourceGroup sourceGroup) {
            _sourceGroup = sourceGroup;
        }

        #endregion


        #region Methods

        #region Implementation of IPlaybackController

        public void ConnectLive() {
            // Connect all sources to live time source
            foreach (MediaSourceGroupBinding item in _sourceGroup.Sources) {
                item.DoConnectLive(_sourceGroup.JitterGroup);
            }
        }

        public void ConnectArchive(IArchiveIterator archiveIterator) {
            GroupArchiveIterator iterator = archiveIterator as GroupArchiveIterator;
            if (iterator == null || iterator.SourceGroup != _sourceGroup) {
                throw new Exception("inappropriate iterator was passed");
            }

            // Now it is not necessary to provide time. All media sources in group must connect to the same time source.
            iterator.ConnectArchive();
        }

        public void Disconnect() {
            foreach (MediaSourceGroupBinding item in _sourceGroup.Sources) {
                item.Disconnect(true);
            }
        }
        #endregion


        #endregion
    }
}
