/*
 * Base class for playback callbacks reached through remoting. The constructor marshals the object
 * so that OnBreakpoint and OnSourceDestroyed can be called remotely. Dispose disconnects the
 * object and drops the archive iterator.
 */
using System;
using garvito.ngp.BusinessLayer;
using System.Runtime.Remoting;

namespace garvito.ngp.BusinessLayer.Impl
{
    public abstract class GroupEventHandlerBase : MarshalByRefObject, garvito.ru.MMSS.GroupEventHandler
    {
        private object _lockThis = new object();

        private IArchiveIterator m_archiveIterator;

        protected void Seek(SeekPosition seekPosition, FrameStartPosition frameStartPosition)
        {
            // The iterator is read under the lock but used outside it, so after a concurrent
            // Dispose later seeks do nothing.
            IArchiveIterator archiveIterator = null;
            lock (_lockThis)
            {
                archiveIterator = m_archiveIterator;
            }
            if (archiveIterator != null)
            {
                archiveIterator.Seek(seekPosition, TimeSpan.Zero, frameStartPosition);
            }
        }

        public GroupEventHandlerBase(IArchiveIterator archiveIterator)
        {
            m_archiveIterator = archiveIterator;
            // Marshalling happens in the base constructor, so the object is reachable remotely
            // before any derived constructor finishes.
            RemotingServices.Marshal(this);
        }

        virtual public void OnBreakpoint() { }
        virtual public void OnSourceDestroyed(int index) { }

        virtual public void Dispose()
        {
            RemotingServices.Disconnect(this);
            lock (_lockThis)
            {
                m_archiveIterator = null;
            }
        }

    }
}
