using System;
using Xamarin.Forms;
using ZendeTix.Core.Util;

namespace ZendeTix.Core.Converter
{
    /// <summary>
    /// 判断文本是否为空或空（无内容）
    /// </summary>
    public class StringIsNullOrEmptyConverter : IValueConverter
    {
        /// <summary>
        /// Converts the value, targetType, parameter and culture.
        /// </summary>
        /// <returns>The convert.</returns>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // Despite the name, true means the text has content and null or empty gives false, so
            // the result can drive IsVisible directly. Non-string values are tested by their
            // ObjToStr text.
            if (StringHelper.IsNullOrEmpty(ConvertHelper.ObjToStr(value)))
                return false;
            return true;
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <returns>The back.</returns>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // Applies the same test as Convert.
            if (StringHelper.IsNullOrEmpty(ConvertHelper.ObjToStr(value)))
                return false;
            return true;
        }
    }
}
