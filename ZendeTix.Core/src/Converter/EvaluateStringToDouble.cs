/*
 * Converts a bound value to a double and falls back to 0.0 when conversion fails.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
    public sealed class EvaluateStringToDouble : IValueConverter
    {

        #region IValueConverter implementation

        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            try {
                // System.Convert uses the current thread culture here, not the culture argument.
                // For example "3.5" gives 3.5, while "abc" throws and ends as 0.0.
                return System.Convert.ToDouble (value);
            }
            catch {
				return 0.0;
            }
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException ();
        }
        #endregion
    }
}
