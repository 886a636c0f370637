/*
 * Maps an order status text to a display color. Five known texts share four colors, and any other
 * text falls back to black.
 */
using System;
using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
    public class StatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var data = ConvertHelper.ObjToStr(value);
            // The == comparison is exact ordinal equality, so a status with extra spaces or
            // different wording gets Color.Black.
            if (data == "待开方")
            {
                return Color.FromHex("#fda426");
            }
            else if (data == "已接单")
            {
                return Color.FromHex("#ff0000");
            }
            else if (data == "订单完成")
            {
                return Color.FromHex("#999999");
            }
            else if (data == "已开方" || data == "已开处方")
            {
                // Both of the texts in the condition above map to the same green.
                return Color.FromHex("#53a801");
            }
            else
            {
                return Color.Black;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack repeats the mapping in Convert and returns a Color, not a status text.
            var data = ConvertHelper.ObjToStr(value);
            if (data == "待开方")
            {
                return Color.FromHex("#fda426");
            }
            else if (data == "已接单")
            {
                return Color.FromHex("#ff0000");
            }
            else if (data == "订单完成")
            {
                return Color.FromHex("#999999");
            }
            else if (data == "已开方" || data == "已开处方")
            {
                return Color.FromHex("#53a801");
            }
            else
            {
                return Color.Black;
            }
        }
    }
}
