using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
	/// <summary>
	/// Toggle button style converter.
	/// </summary>
	public sealed partial class ToggleButtonStyleConverter : IValueConverter
	{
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
			// Only the forward direction is usable: a TwoWay binding throws here on every write
			// from the view.
			throw new Exception("Not implemented.");
		}
	}
}
