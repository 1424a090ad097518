/*
 * The other half of EventSet: a field value turned into what its column holds (see MakeColumn).
 * Notification DateTime, TimeSpan and Guid become their System types, sequences and arrays become
 * text, a null becomes DBNull; other values stay as they are.
 */
using System;
using System.Globalization;
using System.Linq;
using garvito.ngp.Common;

namespace CommonNotification
{
	public partial class EventSet
	{
		public static object ConvertObject(object val)
		{
			if (val == null)
				return DBNull.Value;
			if (val is garvito.ru.Notification.DateTime)
				return Utils.ParsePosixTime(((garvito.ru.Notification.DateTime)val).value);
			if (val is garvito.ru.Notification.TimeSpan)
			{
				string span = ((garvito.ru.Notification.TimeSpan)val).value;
				return string.IsNullOrEmpty(span) ? System.TimeSpan.Zero : System.TimeSpan.Parse(span, CultureInfo.InvariantCulture);
			}
			if (val is garvito.ru.Notification.Guid)
			{
				byte[] bytes = ((garvito.ru.Notification.Guid)val).value;
				return bytes == null ? System.Guid.Empty : new System.Guid(bytes);
			}
			var array = val as Array;
			if (array != null)
				return string.Join(", ", array.Cast<object>().Select(item => System.Convert.ToString(ConvertObject(item), CultureInfo.InvariantCulture)));
			return val;
		}
	}
}
