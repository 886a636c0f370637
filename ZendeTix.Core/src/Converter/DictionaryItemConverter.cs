using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
	/// <summary>
	/// Dictionary item converter.
	/// </summary>
	public sealed class DictionaryItemConverter : IValueConverter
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
			// The value must be exactly a Dictionary<string, string>. Other dictionary types give
			// empty text.
			var dic = value as Dictionary<string, string>;
			if (dic == null || !(parameter is string))
				return string.Empty;

			// The parameter is the key, and lookup uses the dictionary's own comparer.
			var key = (string)parameter;
			// A missing key yields an empty string rather than a KeyNotFoundException.
			if (!dic.ContainsKey(key))
				return string.Empty;
			return dic[key];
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
