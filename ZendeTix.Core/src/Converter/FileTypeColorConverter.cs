/*
 * Maps a download file type number to a text color: Black for the IMAGE type and Red for every
 * other value.
 */
using System;
using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
    public class FileTypeColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (ConvertHelper.ObjToInt(value) == (int)ZendeTix.Core.Enums.DownFileType.IMAGE)
            {
                return Color.Black;
            }
            else
            {
                return Color.Red;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack applies the same mapping as Convert, so it also returns a Color rather
            // than a file type.
            if (ConvertHelper.ObjToInt(value) == (int)ZendeTix.Core.Enums.DownFileType.IMAGE)
            {
                return Color.Black;
            }
            else
            {
                return Color.Red;
            }
        }
    }
}
