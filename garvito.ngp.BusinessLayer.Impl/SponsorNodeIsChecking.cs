/*
 * Throttle guarded by a lock: CheckAndResetTime returns true at most once per window of the
 * timeout minus 100 ms. For example, a timeout of 1000 gives 900 ms, so calls at 0, 500 and 950 ms
 * return true, false and true.
 */
using System;

namespace garvito.ngp.BusinessLayer.Impl
{
    class SponsorNodeIsChecking
    {
        private readonly TimeSpan _timeout;
        private object _lockTime = new object();
        public int _value;
        private DateTime _previousTime = DateTime.MinValue;

        public SponsorNodeIsChecking(int timeout)
        {
            _timeout = TimeSpan.FromMilliseconds(timeout - 100);
        }

        public bool CheckAndResetTime()
        {
            lock (_lockTime)
            {
                if (DateTime.Now - _previousTime < _timeout)
                    return false;
                _previousTime = DateTime.Now;
            }
            return true;
        }
    }
}
