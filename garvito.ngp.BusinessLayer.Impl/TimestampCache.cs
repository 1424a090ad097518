/*
 * Remembers the latest timestamp per key and accepts a new one only if it is strictly later. Both
 * the check and the store happen under one lock.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class TimestampCache
    {
        Dictionary<string, DateTime> _timestamps = new Dictionary<string, DateTime>();

        public TimestampCache()
        {
        }

        public bool Cache(string key, DateTime timestamp)
        {
            lock (_timestamps)
            {
                if (isValid(key, timestamp))
                {
                    _timestamps[key] = timestamp;
                    return true;
                }
                return false;
            }
        }

        private bool isValid(string key, DateTime timestamp)
        {
            DateTime cached;
            if (!_timestamps.TryGetValue(key, out cached))
            {
                return true;
            }
            else
            {
                // With 10:00 cached, 10:00 again returns false and 10:01 returns true and replaces
                // it.
                return timestamp > cached;
            }
        }
    }
}
