using System;
using System.Globalization;
using Newtonsoft.Json;

namespace ZendeTix.Core
{
    /// <summary>
    /// Lenient conversions used all over the app; a value that cannot be converted gives the
    /// type's empty value instead of throwing.
    /// </summary>
    public static class ConvertHelper
    {
        /// <summary>
        /// Text of a value. Null gives ""; a server reply object gives its JSON, so callers can
        /// parse it again into their own model.
        /// </summary>
        public static string ObjToStr(this object obj)
        {
            if (obj == null) return "";
            if (obj is string s) return s;
            if (obj is IConvertible) return obj.ToString();
            return JsonConvert.SerializeObject(obj);
        }

        public static int ObjToInt(this object obj)
        {
            return int.TryParse(ObjToStr(obj), NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : 0;
        }

        public static double ObjToDouble(this object obj)
        {
            return double.TryParse(ObjToStr(obj), NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : 0;
        }

        public static bool ObjToBool(this object obj)
        {
            return bool.TryParse(ObjToStr(obj), out bool result) && result;
        }

        /// <summary>
        /// Reads dates such as "2019-3-5 9:30:00"; anything else gives DateTime.MinValue.
        /// </summary>
        public static DateTime ObjToDate(this object obj)
        {
            if (obj is DateTime date) return date;
            return DateTime.TryParse(ObjToStr(obj), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result) ? result : DateTime.MinValue;
        }
    }

    public enum InstantMessageType { Text, Image, Voice }

    public enum InstantMessageDirection { Send, Receive }
}
