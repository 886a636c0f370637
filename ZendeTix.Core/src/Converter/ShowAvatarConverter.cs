/*
 * Resolves an avatar image through AvatarUtility.GetAvatar. When the bound value is empty and a
 * parameter is given, it first puts in a default image file name chosen by the parameter. The
 * parameter is lowercased and searched for the lowercased text of DefaultAvatarEnum members and
 * for "defaultlogo". ConvertBack repeats the same lookup but has no defaultlogo check.
 */
using System;
using Xamarin.Forms;
using ZendeTix.Core.Util;
using ZendeTix.Core.Enums;

namespace ZendeTix.Core.Converter
{
    public class ShowAvatarConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //value为空 而 有需要默认情况的变量 我则将其改为参数 udi页面上用绑定的方式传过来，直接返回 AvatarUtility.GetAvatar ("expertdefault.png");是不行的
            if (value.IsNullOrEmpty() && parameter.IsNotNullOrEmpty())
            {
                string para = parameter.ObjToStr();
                // The checks do not stop at the first match, so if the parameter contains several
                // keys, the last matching check sets the file. For example, a parameter containing
                // both the Shop text and "defaultlogo" ends on defaultlogo.png.
                if (para.ToLower().Contains(DefaultAvatarEnum.Expert.ObjToStr().ToLower()))
                {
                    value = "expertdefault.png";
                }
                if (para.ToLower().Contains(DefaultAvatarEnum.Farmer.ObjToStr().ToLower()))
                {
                    value = "farmerdefault.png";
                }
                if (para.ToLower().Contains(DefaultAvatarEnum.Shop.ObjToStr().ToLower()))
                {
                    value = "shopdefault.png";
                }
                if (para.ToLower().Contains("defaultlogo"))
                {
                    value = "defaultlogo.png";
                }
                if (para.ToLower().Contains(DefaultAvatarEnum.IdentityVerificationFront.ObjToStr().ToLower()))
                {
                    value = "expert_icon_card_front.png";
                }
                if (para.ToLower().Contains(DefaultAvatarEnum.IdentityVerificationContrary.ObjToStr().ToLower()))
                {
                    value = "expert_icon_card_back.png";
                }
            }
            // If no key matched, an empty value is passed on as its string form and null stays
            // null, so GetAvatar decides the image.
            return AvatarUtility.GetAvatar(value != null ? value.ObjToStr() : null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack has no defaultlogo check, so a parameter with only that key leaves the
            // value unchanged here.
            if (value.IsNullOrEmpty() && parameter.IsNotNullOrEmpty())
            {
                string para = parameter.ObjToStr();
                if (para.ToLower().Contains(DefaultAvatarEnum.Expert.ObjToStr().ToLower()))
                {
                    value = "expertdefault.png";
                }
                if (para.ToLower().Contains(DefaultAvatarEnum.Farmer.ObjToStr().ToLower()))
                {
                    value = "farmerdefault.png";
                }
                if (para.ToLower().Contains(DefaultAvatarEnum.Shop.ObjToStr().ToLower()))
                {
                    value = "shopdefault.png";
                }
                if (para.ToLower().Contains(DefaultAvatarEnum.IdentityVerificationFront.ObjToStr().ToLower()))
                {
                    value = "expert_icon_card_front.png";
                }
                if (para.ToLower().Contains(DefaultAvatarEnum.IdentityVerificationContrary.ObjToStr().ToLower()))
                {
                    value = "expert_icon_card_back.png";
                }
            }
            return AvatarUtility.GetAvatar(value != null ? value.ObjToStr() : null);
        }
        #endregion
    }
}
