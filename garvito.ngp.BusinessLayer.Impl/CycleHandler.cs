/*
 * Loops archive playback within a time range. A breakpoint is placed at the range end, or at the
 * begin when playing in reverse, and when it fires a one-shot timer seeks back to the other edge
 * of the range. ResetBreakpoint installs the first breakpoint, since the constructor sets none.
 */
using System;
using garvito.ngp.BusinessLayer;
using System.Threading;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class CycleHandler : GroupEventHandlerBase
    {
        private TimeRange _range;
        private bool _reverse;
        private int _breakpointId;

        /// <summary>
        /// Kept separate from the base class lock; it guards _timer and _disposed.
        /// </summary>
        private object _lockThis = new object();

        private bool _disposed;

        private Timer _timer;

        public CycleHandler(IArchiveIterator archiveIterator, TimeRange range)
            : base(archiveIterator)
        {
            _reverse = false;
            _range = range;
        }

        /// <summary>
        /// Проверяет, есть ли циклы для этого плэйлиста.
        /// </summary>
        /// <returns>true если есть циклы</returns>
        internal bool HasCycle()
        {
            // A range counts as a cycle only when Begin is set and End's year differs from the
            // year of DateTime.MaxValue; an open end at either side disables looping.
            return ((DateTime.MinValue != _range.Begin) &&
                    !(DateTime.MaxValue.Year == _range.End.Year));
        }

        internal void ResetBreakpoint(bool reverse, TimeRange range, ArchiveGroupWrap archiveGroup)
        {
            // When a breakpoint is set and both direction and range are unchanged, nothing
            // happens, so the current breakpoint and any pending timer survive.
            if (_breakpointId == 0 || _reverse != reverse || _range != range)
            {
                _reverse = reverse;
                _range = range;
                // _breakpointId is 0 when no breakpoint has been added.
                archiveGroup.RemoveBreakpoint(_breakpointId);
                _breakpointId = 0;
                clearTimer();
                if (HasCycle())
                {
                    // выбираем ближайший по времени конец или начало диапазона
                    string position = (reverse) ? range.Begin.ToPosixString() : range.End.ToPosixString();
                    _breakpointId = archiveGroup.AddBreakpoint(position, this);
                }
            }
        }

        public override void OnBreakpoint()
        {
            lock (_lockThis)
            {
                // Only one timer runs at a time, so breakpoints that fire while a seek is pending
                // are ignored.
                if (!_disposed && _timer == null)
                {
                    // The delay is 1000 ms when the range is shorter than one second and 250 ms
                    // otherwise; a 0.5 s range waits 1000 ms, while a 10 s range waits 250 ms.
                    bool isBigtime = (_range.Begin.AddMilliseconds(1000) > _range.End);
                    _timer = new Timer(breakpointProc, this,
                        isBigtime ? 1000 : 250,
                        System.Threading.Timeout.Infinite);
                }
            }
        }

        private void breakpointProc(object state)
        {
            lock (_lockThis)
            {
                if (_disposed || _timer == null)
                {
                    return;
                }
            }
            try
            {
                // Forward playback jumps back to Begin and reverse playback to End; with no
                // breakpoint, the seek stays at Current.
                SeekPosition seekPosition = (_breakpointId != 0) ?
                     ((_reverse) ? SeekPosition.End : SeekPosition.Begin)
                     : SeekPosition.Current;

                Seek(seekPosition, 
                    (!_reverse) ? FrameStartPosition.seekToClosestRandomAccessPoint 
                        : FrameStartPosition.seekToPreviousRandomAccessPoint);
            }
            catch(Exception)
            {
            }
            // Seek errors are swallowed, so the timer is always cleared here and the next
            // breakpoint can start a new one.
            clearTimer();
        }

        private void clearTimer()
        {
            lock (_lockThis)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        public override void Dispose()
        {
            lock (_lockThis)
            {
                if (!_disposed)
                {
                    // The lock is reentrant, so clearTimer can take it again here.
                    clearTimer();
                    base.Dispose();
                    _disposed = true;
                }
            }
        }
    }
}
