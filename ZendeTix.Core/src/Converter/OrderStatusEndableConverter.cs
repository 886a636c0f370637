/*
 * Returns whether an order action is enabled, based on an int status value and an action code
 * passed in the parameter.
 */
using System;
using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
    public class OrderStatusEndableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            try
            {
                // A value that is not a boxed Int32, or a parameter System.Convert cannot read,
                // throws, and the catch turns that into false.
                var status = (Int32)value;
				// Example: code 3 with status 1 gives false and with status 2 gives true. Codes 1
				// and 2 turn false from status 3 up, and every other code gives true.
				switch (System.Convert.ToInt32(parameter))
				{
					case 1:
					case 2:
						{
							if(status >= 3)
							{
								return false;
							}
						}break;

					case 3:
						{
							if(status <=1)
							{
								return false;
							}
						}break;
					case 4:
					case 5:
					case 6:
						return true; 
					case 7:
						{
							return true;
						}
				}
                return true;
            }
            catch
            {
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            throw new Exception("Not implemented.");
        }
    }
}
