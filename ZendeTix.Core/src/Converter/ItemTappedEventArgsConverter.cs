/*
 * Takes the tapped item out of a list's ItemTappedEventArgs, so the binding receives the item
 * itself instead of the event args.
 */
using System;
using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
    public class ItemTappedEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var eventArgs = value as ItemTappedEventArgs;

            // Any other value, null included, throws ArgumentException before eventArgs is used.
            if (!(value is ItemTappedEventArgs))
                throw new ArgumentException("Expected TappedEventArgs as value", "value");
            
            return eventArgs.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
