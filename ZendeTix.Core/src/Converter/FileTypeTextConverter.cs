/*
 * Gives a file extension for a download file type: ".png" for IMAGE and ".mp4" for any other
 * value.
 */
using System;
using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
    public class FileTypeTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (ConvertHelper.ObjToInt(value) == (int)ZendeTix.Core.Enums.DownFileType.IMAGE)
            {
                return ".png";
            }
            else
            {
                return ".mp4";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack does not undo Convert: it returns a bool, true only when the value is
            // the IMAGE number.
            if (ConvertHelper.ObjToInt(value) == (int)ZendeTix.Core.Enums.DownFileType.IMAGE)
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }
    }
}
