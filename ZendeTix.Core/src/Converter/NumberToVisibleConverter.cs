/*
 * Returns true when the bound value, read as an int through ConvertHelper, is positive.
 */
using System;
using Xamarin.Forms;
using ZendeTix.Core.Util;

namespace ZendeTix.Core.Converter
{
    public class NumberToVisibleConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // Zero and negative numbers give false; for example 3 gives true and 0 gives false.
            return ConvertHelper.ObjToInt( value ) > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            throw new Exception("Not implemented.");
        }
        #endregion
    }
}
