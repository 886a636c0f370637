/*
 * Returns the Item carried by an ItemVisibilityEventArgs.
 */
using System;
using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
    public class ItemVisibilityEventArgstemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With any other value, including null, the as cast gives null and reading Item throws
            // NullReferenceException.
            return (value as ItemVisibilityEventArgs).Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
