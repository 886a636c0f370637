using System;
using System.Globalization;
using Xamarin.Forms;
using ZendeTix.Core.Util;

namespace ZendeTix.Core.Converter
{
	/// <summary>
	/// Split string converter.
	/// </summary>
	public class SplitStringConverter : IValueConverter
	{
        /// <summary>
        /// Converts the value, targetType, parameter and culture.
        /// </summary>
        /// <returns>The convert.</returns>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        public  object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
			try{
				// Text exactly as long as the limit still takes this branch and gains "...", for
				// example "abcde" with parameter 5. Shorter values come back as the original
				// object, not as a string.
				if(ConvertHelper.ObjToStr(value).Length >= ConvertHelper.ObjToInt(parameter))
					return StringHelper.SubString(ConvertHelper.ObjToStr(value), 0, ConvertHelper.ObjToInt(parameter))+"...";
                else
                    return value;
			}
			catch (Exception)
			{
				// Repeats the same steps, so a second failure propagates to the binding.
				if(ConvertHelper.ObjToStr(value).Length >= ConvertHelper.ObjToInt(parameter))
					return StringHelper.SubString(ConvertHelper.ObjToStr(value), 0, ConvertHelper.ObjToInt(parameter))+"...";
                else
                    return value;
			}
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <returns>The back.</returns>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same truncation as Convert, but without the fallback.
            if (ConvertHelper.ObjToStr(value).Length >= ConvertHelper.ObjToInt(parameter))
                return StringHelper.SubString(ConvertHelper.ObjToStr(value), 0, ConvertHelper.ObjToInt(parameter)) + "...";
			else
				return value;
        }
    }
}
