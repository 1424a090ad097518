/*
 * Converts between System.Guid and the notification layer's Guid, which carries the 16 bytes of
 * Guid.ToByteArray, so a value converted there and back is unchanged.
 */
using System;
using System.Collections.Generic;

using garvito.ngp.BusinessLayer;

namespace garvito.ngp.BusinessLayer.Impl.Global
{
    static class GuidHelper
    {
        public static Guid Convert(this ru.Notification.Guid raw)
        {
            // new Guid(byte[]) throws ArgumentException unless the array holds exactly 16 bytes.
            return new Guid(raw.value);
        }

        public static ru.Notification.Guid Convert(this Guid id)
        {
            return new ru.Notification.Guid
            {
                value = id.ToByteArray()
            };
        }

        /// <summary>
        /// Converts eagerly into an array.
        /// </summary>
        public static ru.Notification.Guid[] Convert(this IEnumerable<Guid> ids)
        {
            var res = new List<ru.Notification.Guid>();
            foreach (var id in ids)
            {
                res.Add(Convert(id));
            }
            return res.ToArray();
        }

        /// <summary>
        /// Converts lazily: each element, and any error it raises, is handled only when the result
        /// is enumerated.
        /// </summary>
        public static IEnumerable<Guid> Convert(this ru.Notification.Guid[] ids)
        {
            foreach (var id in ids)
            {
                yield return Convert(id);
            }
        }
    }
}
