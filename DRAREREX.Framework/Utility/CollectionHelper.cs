using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAREREX.Framework.Utility
{
    public static class CollectionHelper
    {
        /// <summary>
        /// Reads the sequence whole before the first item is handed out, so a loop over it may change
        /// the collection the sequence is read from.
        /// </summary>
        public static IEnumerable<T> CreateBufferedIterator<T>(IEnumerable<T> source)
        {
            return source.ToList();
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
