using System;
using System.Globalization;

using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
    /// <summary>
    /// Reverse boolean converter.
    /// </summary>
    public sealed class ReverseBooleanConverter : IValueConverter
	{	
		/// <summary>
		/// Converts the specified value, targetType, language.
		/// </summary>
		/// <returns>The convert.</returns>
		/// <param name="value">Value.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter.</param>
		/// <param name="language">Language.</param>
		public object Convert(object value, Type targetType, object parameter, CultureInfo language)
		{
			// Only a boxed bool is accepted. Null and every non-bool value throw, so bind only to
			// non-null booleans.
			if (value is bool)
				return !(bool)value;

			throw new Exception("Invalid boolean value");
		}

		/// <summary>
		/// Converts the back specified value, targetType, language.
		/// </summary>
		/// <returns>The back.</returns>
		/// <param name="value">Value.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter.</param>
		/// <param name="language">Language.</param>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
		{
			// One way only: a TwoWay binding throws here on every write from the view.
			throw new Exception("Not implemented.");
		}
	}
}
