using System.Text.RegularExpressions;

namespace ZendeTix.Core.Util
{
    public static class ValidateHelper
    {
        /// <summary>
        /// \d and \w also accept non-ASCII Unicode digits and letters.
        /// </summary>
        public static bool IsNumber(string value) => value != null && Regex.IsMatch(value, @"^\d+$");

        public static bool IsEmail(string value) =>
            value != null && Regex.IsMatch(value, @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");
    }
}
