using System;
using System.Globalization;

using Xamarin.Forms;


namespace ZendeTix.Core.Converter
{
	/// <summary>
	/// Tab index to visible converter.
	/// </summary>
	public sealed class TabIndexToVisibleConverter : IValueConverter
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
			// Same string comparison as TabIndexToColorConverter: only the view whose parameter
			// equals the current index text is visible. A null value or parameter throws.
			return value.ToString() == parameter.ToString();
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
			throw new Exception("Not implemented.");
		}
	}
}
