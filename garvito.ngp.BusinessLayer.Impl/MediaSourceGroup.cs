/*
 * Groups media source bindings that share one monitor container, and optionally an archive group
 * and a jitter group. Bindings register and unregister through AddSourceBinding and
 * RemoveSourceBinding. Each actual change raises SourceListChanged after the lock is released. A
 * single lock guards the binding list, lazy archive-group creation and any work passed to Exec.
 * The jitter group is created in the constructor only when a buffer bound is set. Dispose destroys
 * both groups.
 */
using System;
using System.Linq;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.MMSS.MonitorR;
using IMonitorContainer = garvito.ngp.mmss.Monitor.IMonitorContainer;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Carries the binding that changed and whether it was added or removed.
    /// </summary>
    internal class SourceListChangedArgs:EventArgs
    {
        public MediaSourceGroupBinding Binding { get;}

        public ChangeAction ChangeAction { get; }

        public SourceListChangedArgs(MediaSourceGroupBinding binding, ChangeAction changeAction)
        {
            Binding = binding;
            ChangeAction = changeAction;
        }

    }

    internal class MediaSourceGroup:IMediaSourceGroup, IDisposable
    {
        /// <summary>
        /// Guards _sourceList and _archiveGroup creation, and serializes actions run through Exec.
        /// Monitor locks are reentrant, so an Exec action may still read Sources.
        /// </summary>
        private readonly object _lock = new object();
        #region private fields

        private ArchiveGroupWrap _archiveGroup;

        private JitterGroup _jitterGroup;

        private readonly List<MediaSourceGroupBinding> _sourceList;

        private readonly IMonitorContainer _monitorContainer;

        private bool _multithreaded;

        #endregion

        /// <summary>
        /// Raised only when the list really changes. Duplicate adds and removals of unknown
        /// bindings raise nothing.
        /// </summary>
        public event EventHandler<SourceListChangedArgs> SourceListChanged;

        public ArchiveGroupWrap ArchiveGroup
        {
            get { return _archiveGroup; }
        }

        public JitterGroup JitterGroup => _jitterGroup;

        public IEnumerable<MediaSourceGroupBinding> Sources
        {
            get
            {
                lock (_lock)
                {
                    // Returns a copy, so callers can enumerate it while bindings are added or
                    // removed.
                    return new List<MediaSourceGroupBinding>(_sourceList);
                }
            }
        }

        /// <summary>
        /// With force false, a group is created only when none exists. With force true, any
        /// existing group is destroyed and replaced.
        /// </summary>
        internal void CreateArchiveGroup(bool force)
        {
            lock (_lock)
            {
                if (force || _archiveGroup == null)
                {
                    _archiveGroup?.Destroy();
                    _archiveGroup = new ArchiveGroupWrap(_monitorContainer.Controller, _multithreaded);
                }
            }
        }

        public MediaSourceGroup(IMonitorContainer monitorContainer,JitterBufferParams jitterBufferParams, bool multithreaded)
        {
            _sourceList = new List<MediaSourceGroupBinding>();
            _monitorContainer = monitorContainer;
            _multithreaded = multithreaded;

            // The jitter group is created only if at least one bound is non-zero. The bounds are
            // truncated to whole milliseconds; for example, lower 0 and upper 200.7 ms produce
            // CreateJitterGroup(0, 200). Otherwise _jitterGroup stays null.
            if (jitterBufferParams.LowerBound != TimeSpan.Zero ||
                jitterBufferParams.UpperBound != TimeSpan.Zero)
            {
                _jitterGroup = monitorContainer.Controller.CreateJitterGroup(
                    (int) jitterBufferParams.LowerBound.TotalMilliseconds,
                    (int) jitterBufferParams.UpperBound.TotalMilliseconds);
            }
        }

        public IMonitorContainer MonitorContainer
        {
            get { return _monitorContainer; }
        }

        public IArchiveIterator CreateArchiveIterator(TimeRange range)
        {
            return new GroupArchiveIterator(this, range);
        }

        public void AddSourceBinding(MediaSourceGroupBinding binding)
        {
            EventHandler<SourceListChangedArgs> handler = null;
            // An archive group is created lazily, and only for a binding that lists at least one
            // archive. A null Archives counts as none.
            if (binding.Archives?.Any() ?? false)
            {
                CreateArchiveGroup(false);
            }
            lock (_lock)
            {
                if (!_sourceList.Contains(binding))
                {
                    _sourceList.Add(binding);
                    // The handler is read inside the lock but invoked outside it, so subscribers
                    // do not run while the lock is held.
                    handler = SourceListChanged;
                }
            }
            handler?.Invoke(this, new SourceListChangedArgs(binding,ChangeAction.Добавлен));
        }

        public void RemoveSourceBinding(MediaSourceGroupBinding binding)
        {
            EventHandler<SourceListChangedArgs> handler = null;
            lock (_lock)
            {
                // A null binding or one not in the list causes no change and no event.
                if (binding != null && _sourceList.Remove(binding))
                {
                    handler = SourceListChanged;
                }
            }
            handler?.Invoke(this, new SourceListChangedArgs(binding, ChangeAction.Удален));
        }

        public void Exec(System.Action action)
        {
            lock (_lock)
            {
                // Runs the caller's action while holding the same lock as the list operations.
                action.Invoke();
            }
        }

        public virtual void Dispose()
        {
            try
            {
                // A failure while destroying either group is logged and not rethrown. Both fields
                // are cleared afterwards in every case.
                if (_archiveGroup != null)
                {
                    _archiveGroup.Destroy();
                }
                if (_jitterGroup != null)
                {
                    ((TransientGroup) _jitterGroup).Destroy();
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            _archiveGroup = null;
            _jitterGroup = null;
        }
    }

}
