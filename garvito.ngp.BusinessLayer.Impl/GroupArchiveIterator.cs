/*
 * Written from its callers (MediaSourceGroup.CreateArchiveIterator, GroupPlaybackController.ConnectArchive) and from
 * what ArchiveIterator and CycleHandler keep for it (IsGroupwise, Bind, ResetBreakpoint): plays the archives of a
 * source group together on the group's one archive group. Each binding of the group that has archives gets an
 * iterator of its own (its ArchiveProvider's), groupwise, so the speed is set once here for all the ports; a
 * CycleHandler loops a closed range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class GroupArchiveIterator : IArchiveIterator
    {
        private readonly List<ArchiveIterator> _iterators = new List<ArchiveIterator>();
        private CycleHandler _cycle;
        private TimeRange _range;
        private ArchiveIteratorState _state = ArchiveIteratorState.NotViewed;
        private int _velocityMul;
        private uint _velocityDiv = 1;
        private bool _reverse;
        private int _cookie;

        public GroupArchiveIterator(MediaSourceGroup sourceGroup, TimeRange range)
        {
            SourceGroup = sourceGroup;
            _range = range;
        }

        public MediaSourceGroup SourceGroup { get; private set; }

        /// <summary>Connects the group's sources that have archives to the group's archive playback, at the range's begin.</summary>
        public void ConnectArchive()
        {
            checkDisposed();
            SourceGroup.CreateArchiveGroup(false);
            foreach (var binding in SourceGroup.Sources.Where(b => b.ArchiveProvider != null && b.Archives != null && b.Archives.Any()))
            {
                var it = binding.ArchiveProvider.CreateArchiveIterator(binding.Archives, _range) as ArchiveIterator;
                if (it == null)
                    continue;
                it.IsGroupwise = true;
                it.SetCookie(_cookie);
                it.Bind(binding, binding.ViewPort);
                _iterators.Add(it);
            }
            _cycle = new CycleHandler(this, TimeRange.VoidRange);
            _state = ArchiveIteratorState.Paused;
            resetPlayback(SeekPosition.Begin, TimeSpan.Zero, FrameStartPosition.Auto);
        }

        public TimeRange Range
        {
            get { checkDisposed(); return _range; }
            set
            {
                checkDisposed();
                _range = value;
                _iterators.ForEach(it => it.Range = value);
            }
        }

        public ArchiveIteratorState State { get { checkDisposed(); return _state; } }

        public bool IsDisposed { get; private set; }

        public void SetCookie(int cookie)
        {
            _cookie = cookie;
            _iterators.ForEach(it => it.SetCookie(cookie));
        }

        public TimeRange Position
        {
            get { return _iterators.Count > 0 ? _iterators[0].Position : new TimeRange(_range.Begin, _range.Begin); }
        }

        public void Play(int velocityMul, uint velocityDiv)
        {
            checkConnected();
            _velocityMul = velocityDiv == 0 ? 0 : velocityMul;
            _velocityDiv = _velocityMul == 0 ? 1 : velocityDiv;
            var reverse = ArchiveIterator.CalcReverse(_velocityMul, _reverse);
            if (reverse != _reverse)
            {
                _reverse = reverse;
                resetPlayback(SeekPosition.Current, TimeSpan.Zero, FrameStartPosition.Auto);
            }
            _iterators.ForEach(it => it.Play(_velocityMul, _velocityDiv));
            SourceGroup.ArchiveGroup.SetPlaybackSpeed((short)Math.Abs(_velocityMul), (short)_velocityDiv);
            _state = _velocityMul == 0 ? ArchiveIteratorState.Paused : ArchiveIteratorState.Viewed;
        }

        public void Pause()
        {
            Play(0, 1);
        }

        public void AdvanceFrame(FrameStartPosition frameStartPosition)
        {
            Pause();
            _iterators.ForEach(it => it.AdvanceFrame(frameStartPosition));
        }

        public void AdvanceOne()
        {
            checkConnected();
            SourceGroup.ArchiveGroup.Advance();
        }

        public void Seek(SeekPosition seekPosition, TimeSpan timeSpan)
        {
            Seek(seekPosition, timeSpan, FrameStartPosition.Auto);
        }

        public void Seek(SeekPosition seekPosition, TimeSpan timeSpan, FrameStartPosition frameStartPosition)
        {
            var state = _state;
            int velocityMul = _velocityMul;
            uint velocityDiv = _velocityDiv;
            Pause();
            resetPlayback(seekPosition, timeSpan, frameStartPosition);
            if (state == ArchiveIteratorState.Viewed)
                Play(velocityMul, velocityDiv);
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            _iterators.ForEach(it => it.Dispose());
            if (_cycle != null)
                _cycle.Dispose();
            IsDisposed = true;
        }

        private void resetPlayback(SeekPosition seekPosition, TimeSpan timeSpan, FrameStartPosition frameStartPosition)
        {
            _iterators.ForEach(it => it.ResetPlayback(_reverse, seekPosition, timeSpan, frameStartPosition));
            _cycle.ResetBreakpoint(_reverse, _range, SourceGroup.ArchiveGroup);
        }

        private void checkConnected()
        {
            checkDisposed();
            if (_cycle == null)
                throw new Exception("Iterator is not connected to rendering controller yet.");
        }

        private void checkDisposed()
        {
            if (IsDisposed)
                throw new ObjectDisposedException("GroupArchiveIterator");
        }
    }
}
