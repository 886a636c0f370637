/*
 * Returns true only when the bound file type and the converter parameter are the same type, both
 * IMAGE or both VIDEO; every other pairing returns false.
 */
using System;
using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
    public class FileTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Example: value IMAGE with parameter IMAGE returns true, and value IMAGE with
            // parameter VIDEO returns false. A value that is neither IMAGE nor VIDEO reaches the
            // final false.
            if (ConvertHelper.ObjToInt(value) == (int)ZendeTix.Core.Enums.DownFileType.IMAGE
                && ConvertHelper.ObjToInt(parameter) == (int)ZendeTix.Core.Enums.DownFileType.IMAGE)
            {
                return true ;
            }
            else if (ConvertHelper.ObjToInt(value) == (int)ZendeTix.Core.Enums.DownFileType.IMAGE
                && ConvertHelper.ObjToInt(parameter) == (int)ZendeTix.Core.Enums.DownFileType.VIDEO)
            {
                return false;
            }
            else if (ConvertHelper.ObjToInt(value) == (int)ZendeTix.Core.Enums.DownFileType.IMAGE
                && ConvertHelper.ObjToInt(parameter) == (int)ZendeTix.Core.Enums.DownFileType.VIDEO)
            {
                return false;
            }
            else if (ConvertHelper.ObjToInt(value) == (int)ZendeTix.Core.Enums.DownFileType.VIDEO
                && ConvertHelper.ObjToInt(parameter) == (int)ZendeTix.Core.Enums.DownFileType.VIDEO)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack ignores the parameter and returns true only for IMAGE.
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
