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
        /// The first date on or after the given one that falls on that day, same time of day.
        /// </summary>
        public static DateTime GetNextDayOfWeek(this DateTime date, DayOfWeek day) =>
            date.AddDays(((int)day - (int)date.DayOfWeek + 7) % 7);

        /// <summary>
        /// Code "12" gives the time of day; anything else the full date and time.
        /// </summary>
        public static string FormatDate(DateTime date, string code) =>
            code == "12" ? date.ToString("HH:mm") : date.ToString("yyyy-MM-dd HH:mm:ss");
    }
}
