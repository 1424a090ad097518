/*
 * The business layer's time range (not the IDL one), written from its callers in 044 (Global's interval
 * algebra, archives, export) and from the first commit's tests of it (Global/TestSdiff, TestOps ...).
 * An End of DateTime.MinValue means the range goes on without end; DateTime.MaxValue is the far end of time.
 * new TimeRange(begin) runs to DateTime.MaxValue, so new TimeRange(DateTime.MinValue) is all time.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    [Serializable]
    public struct TimeRange : IEquatable<TimeRange>
    {
        /// <summary>The marker an enumeration of ranges ends on; it equals no real range.</summary>
        public static readonly TimeRange VoidRange = new TimeRange(DateTime.MaxValue, DateTime.MaxValue);

        private readonly DateTime _begin;
        private readonly DateTime _end;

        public TimeRange(DateTime begin) : this(begin, DateTime.MaxValue) { }

        public TimeRange(DateTime begin, DateTime end)
        {
            _begin = begin;
            _end = end;
        }

        public TimeRange(DateTime begin, TimeSpan length) : this(begin, begin + length) { }

        public DateTime Begin { get { return _begin; } }
        public DateTime End { get { return _end; } }

        /// <summary>Ticks of the end, an open end (MinValue) being past every time.</summary>
        private long EndKey { get { return _end == DateTime.MinValue ? long.MaxValue : _end.Ticks; } }

        public bool Empty { get { return _begin.Ticks >= EndKey; } }

        public TimeSpan Length
        {
            get { return Empty ? TimeSpan.Zero : EndKey == long.MaxValue ? TimeSpan.MaxValue : _end - _begin; }
        }

        public bool Contains(TimeRange r)
        {
            return _begin <= r._begin && r.EndKey <= EndKey;
        }

        public bool Contains(DateTime t)
        {
            return _begin <= t && t.Ticks < EndKey;
        }

        public bool Intersects(TimeRange r)
        {
            return AreIntersected(this, r);
        }

        public static bool AreIntersected(TimeRange a, TimeRange b)
        {
            return !a.Empty && !b.Empty && a._begin.Ticks < b.EndKey && b._begin.Ticks < a.EndKey;
        }

        public static bool AreAdjacent(TimeRange a, TimeRange b)
        {
            return a.EndKey == b._begin.Ticks || b.EndKey == a._begin.Ticks;
        }

        /// <summary>The smallest range holding both.</summary>
        public static TimeRange Merge(TimeRange a, TimeRange b)
        {
            return new TimeRange(a._begin <= b._begin ? a._begin : b._begin, a.EndKey >= b.EndKey ? a._end : b._end);
        }

        /// <summary>The range that begins first.</summary>
        public static TimeRange Min(TimeRange a, TimeRange b)
        {
            return a._begin <= b._begin ? a : b;
        }

        public static bool IsInfinite(TimeRange r)
        {
            return r._end == DateTime.MinValue || r._end == DateTime.MaxValue;
        }

        public static bool IsFinite(TimeRange r)
        {
            return !IsInfinite(r) && r != VoidRange;
        }

        /// <summary>Shifts the range; an unbounded side stays unbounded.</summary>
        public static TimeRange operator +(TimeRange r, TimeSpan shift)
        {
            return new TimeRange(r._begin == DateTime.MinValue ? r._begin : r._begin + shift,
                                 IsInfinite(r) ? r._end : r._end + shift);
        }

        public static TimeRange operator -(TimeRange r, TimeSpan shift)
        {
            return r + shift.Negate();
        }

        public static bool operator ==(TimeRange a, TimeRange b) { return a.Equals(b); }
        public static bool operator !=(TimeRange a, TimeRange b) { return !a.Equals(b); }

        public bool Equals(TimeRange other)
        {
            return _begin == other._begin && _end == other._end;
        }

        public override bool Equals(object obj)
        {
            return obj is TimeRange && Equals((TimeRange)obj);
        }

        public override int GetHashCode()
        {
            return _begin.GetHashCode() ^ (_end.GetHashCode() * 31);
        }

        public override string ToString()
        {
            return string.Format("[{0:o} - {1:o})", _begin, _end);
        }
    }
}
