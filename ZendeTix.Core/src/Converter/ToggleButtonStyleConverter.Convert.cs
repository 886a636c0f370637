using System;
using System.Globalization;

namespace ZendeTix.Core.Converter
{
	public sealed partial class ToggleButtonStyleConverter
	{
		/// <summary>
		/// The style given as parameter while the value is true, else none.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo language)
		{
			return value is bool toggled && toggled ? parameter : null;
		}
	}
}
