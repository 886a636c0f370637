/*
 * Formats a bound date as text with TimeHelper.FormatDate, using the pattern given in the
 * converter parameter; both value and pattern are read through ConvertHelper.
 */
using System;
using Xamarin.Forms;
using ZendeTix.Core.Util;

namespace ZendeTix.Core.Converter
{
    public class DateTimeFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return TimeHelper.FormatDate(ConvertHelper.ObjToDate(value), ConvertHelper.ObjToStr(parameter));
            }
            catch (Exception)
            {
                // If reading the value or formatting it throws, the current time is formatted with
                // the same pattern, so the binding still gets a string.
                return TimeHelper.FormatDate(DateTime.Now, ConvertHelper.ObjToStr(parameter));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return TimeHelper.FormatDate(DateTime.Now, "0");
            }
            catch (Exception)
            {
                return TimeHelper.FormatDate(DateTime.Now, "0");
            }

        }
    }
}
