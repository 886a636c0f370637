/*
 * Compares a numeric value with a threshold given in the parameter. ConvertBack turns true back
 * into that threshold.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
    public class RatingDoubleToBoolConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var doubleValue = System.Convert.ToDouble(value);
            var parameterValue = System.Convert.ToDouble(parameter);

            // Example: value 3.5 with parameter 3 gives true, and with parameter 4 gives false.
            // This method has no catch, so conversion failures throw.
            if (doubleValue >= parameterValue)
            {
                return true;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if ((bool)value)
                {
                    // The parameter may be a double or numeric text, as markup supplies it.
                    return System.Convert.ToDouble(parameter);
                }
            }
            catch { }
            // False, null or any failure returns a boxed int 0, not a double.
            return 0;
        }

        #endregion
    }
}
