using System;

namespace DRAREREX.Framework.Utility
{
    /// <summary>Small helpers the backup tool (002) calls on objects and times (ForEach is CollectionHelper's).</summary>
    public static class CommonExtensions
    {
        /// <summary>The object as a T (a cast: InvalidCastException when it is none).</summary>
        public static T As<T>(this object value)
        {
            return (T)value;
        }

        /// <summary>A time given in seconds since 1970-01-01 UTC, as the local time.</summary>
        public static DateTime ToLocalTime(this double unixSeconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixSeconds).ToLocalTime();
        }
    }
}
