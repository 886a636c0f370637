using System;
using System.Globalization;

using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
	/// <summary>
	/// Tab index to color converter.
	/// </summary>
	public sealed class TabIndexToColorConverter : IValueConverter
	{
		/// <summary>
		/// Convert the specified value, targetType, parameter and language.
		/// </summary>
		/// <returns>The convert.</returns>
		/// <param name="value">Value.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter.</param>
		/// <param name="language">Language.</param>
		public object Convert(object value, Type targetType, object parameter, CultureInfo language)
		{
			// Compares string forms ordinally, so an int index 2 matches parameter "2". The
			// selected tab is green and all others grey. A null value or parameter throws
			// NullReferenceException.
			if (value.ToString() == parameter.ToString())
			{
				return Color.FromHex("#45c01a");
			}
			return Color.FromHex("#bcbcbc");
		}

		/// <summary>
		/// Converts the back specified value, targetType, parameter and language.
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
