/*
 * Keeps a wall registered with the coordinator by polling for control data on a timer. It forwards
 * new data to the local wall as a full replacement or an append. When a poll fails, or when
 * disposed, it stops the timer, unregisters the wall and reports Disconnected to it, and this
 * happens only once.
 */
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.Videowall;
using System;
using System.Threading;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class VideowallRegistration : IDisposable
    {
        Robust<Coordinator> _coordinator;
        garvito.ru.Notification.Guid _guid;
        int _seqNumber;
        IVideowallImpl _wall;
        Timer _timer;
        bool _disposed;
        object _lock = new object();

        public VideowallRegistration(Robust<Coordinator> c, garvito.ru.Notification.Guid g, int n, IVideowallImpl w)
        {
            _coordinator = c;
            _guid = g;
            _seqNumber = n;
            _wall = w;
            // The first poll runs after 2000 ms and each next poll 2000 ms after the previous one ends.
            _timer = new Timer(timerCb, null, 2000, Timeout.Infinite);
        }

        private void timerCb(object o)
        {
            lock (_lock)
            {
                if (_disposed)
                {
                    return;
                }
            }
            // For example, with _seqNumber 5 a poll returning 7 and reset false appends data and
            // stores 7. A poll returning 5 does nothing.
            int nseq = 0;
            byte[] data = new byte[0];
            bool reset = false;
            Exception ex = null;
            _coordinator.ExecuteMethod(
                (coordinator) => coordinator.PollControlData(_guid, _seqNumber, out nseq, out data, out reset),
                (e) => { ex = e; Log.Error(e); }
                );
            // Any poll failure ends the registration.
            if (ex != null)
            {
                Dispose();
                return;
            }
            lock (_lock)
            {
                if (nseq == _seqNumber)
                {
                    rearm();
                    return;
                }
                _seqNumber = nseq;
            }
            if (reset)
            {
                _wall.SetControlData(data);
            }
            else
            {
                _wall.AppendControlData(data);
            }
            rearm();
        }

        private void rearm()
        {
            lock (_lock)
            {
                if (!_disposed)
                {
                    _timer.Change(2000, Timeout.Infinite);
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // The flag is set under the lock, so a timer callback and the owner disposing at the
            // same time still unregister only once.
            lock (_lock)
            {
                if (_disposed)
                {
                    return;
                }
                _disposed = true;
            }
            _timer.Dispose();
            _coordinator.ExecuteMethod((coordinator) => coordinator.UnregisterWall(_guid));
            _wall.Disconnected();
        }
        #endregion
    }
}
