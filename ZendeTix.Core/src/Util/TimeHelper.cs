using System;

namespace ZendeTix.Core.Util
{
    public static class TimeHelper
    {
        /// <summary>
        /// Weekday names, Monday first: week number N (1..7) is entry N-1.
        /// </summary>
        public static string[] _weekdays = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };
        public static string[] _weekdays1 = { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };

        public static DateTime GetCurrentDateTime() => DateTime.Now;

        /// <summary>
        /// Week number 1..7 (Monday..Sunday) as a DayOfWeek.
        /// </summary>
        public static DayOfWeek GetDayOfWeek(this int week) => (DayOfWeek)(week % 7);

        /// <summary>
        /// A slot on that day at <paramref name="from"/>, shifted to <paramref name="date"/> (the
        /// same moment on another zone's clock): the first date on or after <paramref name="date"/>
        /// whose weekday is that day moved by the days the shift crossed, same time of day. E.g.
        /// Tue 21:15 at UTC is 05:15 the next day at UTC+8, so it falls on Wed.
        /// </summary>
        public static DateTime GetNextDayOfWeek(this DateTime date, DayOfWeek day, DateTime from) =>
            date.AddDays((((int)day + (date.Date - from.Date).Days - (int)date.DayOfWeek) % 7 + 7) % 7);

        /// <summary>
        /// Code "12" gives the time of day; anything else the full date and time.
        /// </summary>
        public static string FormatDate(DateTime date, string code) =>
            code == "12" ? date.ToString("HH:mm") : date.ToString("yyyy-MM-dd HH:mm:ss");
    }
}
