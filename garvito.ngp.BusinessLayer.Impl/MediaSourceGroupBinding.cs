/*
 * Binds one source to a viewport of a media source group's monitor container. Construction
 * registers the binding with the group and, when the settings list no archives, connects live
 * through the group's jitter group. Dispose unregisters from the group before running the base
 * cleanup.
 */
using IMonitorContainer = garvito.ngp.mmss.Monitor.IMonitorContainer;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class MediaSourceGroupBinding:SourceToMonitorBinding
    {
        public MediaSourceGroup SourceGroup { get; }

        public MediaSourceGroupBinding(MediaSourceGroup sourceGroup,int viewport, string liveAddress, IMediaArchive archiveProvider, BindingSettings settings)
            : base(sourceGroup.MonitorContainer, viewport, liveAddress, settings)
        {
            ArchiveProvider = archiveProvider;
            SourceGroup = sourceGroup;
            // Registration happens inside the constructor, so the group's SourceListChanged
            // handlers run before construction finishes.
            SourceGroup.AddSourceBinding(this);

            // A null archive list or one with no items counts as no archives. Only then does the
            // binding connect live. The jitter group passed along is null when the group was
            // created without buffer bounds.
            if (settings.Archives == null || !settings.Archives.GetEnumerator().MoveNext())
            {
                TryCustomConnect(() => { DoConnectLive(sourceGroup.JitterGroup); },false);
            }
        } 

        public IMediaArchive ArchiveProvider { get; private set; }

        public override void Dispose()
        {
            // Removing from the group first keeps the group's list free of a binding whose base
            // cleanup has already run.
            SourceGroup.RemoveSourceBinding(this);
            base.Dispose();
        }
    }
}
