using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
	/// <summary>
	/// A badge count as text: nothing for 0, "99+" above 99.
	/// </summary>
	public sealed class BadgeCountTextConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo language)
		{
			int count = ConvertHelper.ObjToInt(value);
			// 0 or "abc" gives "", 42 gives "42", and 150 gives "99+".
			return count <= 0 ? "" : count > 99 ? "99+" : count.ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
		{
			// One-way only: a binding that writes back gets this exception.
			throw new NotSupportedException();
		}
	}
}
