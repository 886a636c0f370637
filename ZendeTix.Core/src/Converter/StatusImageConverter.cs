/*
 * Picks a status icon for a bound order-status value, loading the image file from the
 * ResHelper.Path folder, and maps a status back to a color in ConvertBack. The value is turned
 * into a string with ObjToStr and compared against fixed status literals.
 */
using System;
using System.Globalization;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Helper;
using Xamarin.Forms;

namespace ZendeTix.Core.Converter
{
    public class StatusImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        { // 待开方 已开方 订单完成 已接单
            // Any status that matches none of the checks below, including an empty one, keeps this
            // default icon_b_4 image.
            ImageSource src =  ImageSource.FromFile(string.Format("{0}icon_b_4.png",ResHelper.Path));
            string status = value.ObjToStr();
            if (status == "待开方")
            {
                src = ImageSource.FromFile(string.Format("{0}icon_b_4.png", ResHelper.Path));
            }
			if (status == "已接单")
			{
				src = ImageSource.FromFile(string.Format("{0}icon_b_2.png",ResHelper.Path));
			}
			if (status == "订单完成")
			{
				src = ImageSource.FromFile(string.Format("{0}icon_b_1.png", ResHelper.Path));
			}
			// Two different status spellings share the icon_b_3 image.
			if ((status == "已开方") || (status == "已开处方"))
            {
				src = ImageSource.FromFile(string.Format("{0}icon_b_3.png",ResHelper.Path));
            }
            return src;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack gives a color, not the original status: the named constant for this
            // status and Color.Black for every other value.
            if (value.ObjToStr() == "待开方")
            {
                return Constants.CHAR_VIDEO_CHANGEBACKGROUDCOLOR;
            }
            else {
                return Color.Black;
            }
        }

 
    }
}
