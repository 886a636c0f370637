using System.Collections;

namespace ZendeTix.Core.Util
{
    public static class StringHelper
    {
        /// <summary>
        /// True for null, empty text and an empty list.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this T value)
        {
            switch ((object)value)
            {
                case null: return true;
                case string s: return s.Length == 0;
                case ICollection c: return c.Count == 0;
                default: return false;
            }
        }

        public static bool IsNotNullOrEmpty<T>(this T value) => !IsNullOrEmpty(value);

        /// <summary>
        /// Up to len characters from start; past the end gives what is there.
        /// </summary>
        public static string SubString(this string value, int start, int len)
        {
            if (value == null || start >= value.Length) return "";
            return value.Substring(start, System.Math.Min(len, value.Length - start));
        }

        public static int GetStringLength(this string value) => value?.Length ?? 0;
    }
}
