using System.Globalization;
using System.Linq;
using System.Threading;

namespace DRAREREX.Framework.UI.Utility
{
    public static class LocalizationManager
    {
        /// <summary>The culture named in the settings, or the system's UI culture when none is named.</summary>
        public static CultureInfo GetApplicationCulture(string cultureName)
        {
            return string.IsNullOrEmpty(cultureName) ? CultureInfo.InstalledUICulture : CultureInfo.GetCultureInfo(cultureName);
        }

        /// <summary>Sets the current thread's culture and UI culture; an unknown name throws ArgumentException.</summary>
        public static void InitThreadLocalization(string cultureName, string calendarType)
        {
            var culture = (CultureInfo)GetApplicationCulture(cultureName).Clone();
            var calendar = culture.OptionalCalendars.FirstOrDefault(c => c.GetType().Name == calendarType);
            if (calendar != null)
                culture.DateTimeFormat.Calendar = calendar;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        /// <summary>Makes the current thread's culture show dates and times in the given formats.</summary>
        public static void ApplyDateTimeCultureFormat(string dateFormat, string timeFormat, string monthDayFormat)
        {
            var culture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            culture.DateTimeFormat.ShortDatePattern = dateFormat;
            culture.DateTimeFormat.LongTimePattern = timeFormat;
            culture.DateTimeFormat.MonthDayPattern = monthDayFormat;
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
