using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
	/// <summary>
	/// Count to visible converter.
	/// </summary>
	public sealed class CountToVisibleConverter : IValueConverter
	{
		/// <summary>
		/// The convert.
		/// </summary>
		/// <returns>The convert.</returns>
		/// <param name="value">Value.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter.</param>
		/// <param name="language">Language.</param>
		public object Convert(object value, Type targetType, object parameter, CultureInfo language)
		{
            // Only a boxed int counts. A non-zero int gives true, while null, long, double or
            // numeric text all give false.
            var b =  value == null ? false : value is int&&(int.Parse(value.ToString()) !=0);
			// A parameter of "true" (any case) inverts the result. A parameter that is not a
			// boolean word throws FormatException.
			if (parameter != null && bool.Parse(parameter.ToString()))
				return !b;
			return b;
		}

		/// <summary>
		/// Converts the back.
		/// </summary>
		/// <returns>The back.</returns>
		/// <param name="value">Value.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter.</param>
		/// <param name="language">Language.</param>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
		{
			throw new Exception("Not implemented.");
		}
	}
}
