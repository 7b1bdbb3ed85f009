/*
 * Formats times as yyyy-MM-dd HH:mm:ss with the invariant culture, so the 24-hour clock and
 * separators stay fixed whatever culture the device uses; NowDateTimeString uses local time.
 */
using System;
using System.Globalization;

namespace Ralnotro.MobileDissector.Tracker
{
    static class TimeUtility
    {
        public static string NowDateTimeString { get { return GetDateTimeString(DateTime.Now); } }
        public static string DateTimeFormatString { get { return "yyyy-MM-dd HH:mm:ss"; } }
        public static string GetDateTimeString(DateTime datetime)
        {
            return datetime.ToString(DateTimeFormatString, CultureInfo.InvariantCulture);
        }
    }
}
