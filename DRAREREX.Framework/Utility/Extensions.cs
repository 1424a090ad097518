using System;
using System.Linq;

namespace DRAREREX.Framework.Utility
{
    public static class Extensions
    {
        /// <summary>True when the value equals one of the values given.</summary>
        public static bool In<T>(this T value, params T[] values)
        {
            return values.Contains(value);
        }

        /// <summary>True when every bit of flag is set in value.</summary>
        public static bool IsSet(this Enum value, Enum flag)
        {
            return value.HasFlag(flag);
        }
    }
}
