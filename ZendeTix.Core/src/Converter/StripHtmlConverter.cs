using System;
using System.Globalization;
using System.Text.RegularExpressions;

using Xamarin.Forms;


namespace ZendeTix.Core.Converter
{
	/// <summary>
	/// Strip html converter.
	/// </summary>
	public sealed class StripHtmlConverter : IValueConverter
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
			// Removes each run from '<' to the nearest '>', across newlines: "<p>Hi</p>" becomes
			// "Hi", but "a < b > c" becomes "a  c". Entities stay. A null value throws.
			return Regex.Replace(value.ToString(), "<(.|\\n)*?>", string.Empty);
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
