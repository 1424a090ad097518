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

        /// <summary>The first function's result on the value where it is not null, else the second function's.</summary>
        public static TResult IfNotNullWithElse<T, TResult>(this T value, Func<T, TResult> ifNotNull, Func<TResult> ifNull)
            where T : class
        {
            return value != null ? ifNotNull(value) : ifNull();
        }

        /// <summary>True when every bit of flag is set in value.</summary>
        public static bool IsSet(this Enum value, Enum flag)
        {
            return value.HasFlag(flag);
        }
    }
}
