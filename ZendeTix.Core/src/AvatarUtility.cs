/*
 * Turns avatar references into Xamarin.Forms ImageSource objects, falling back to the bundled
 * default image under ResHelper.Path. GetAvatar resolves a single string. GetChatAvatar first
 * picks the farmer's or the expert's head image from a service order, depending on who sent a chat
 * message, and then resolves it by the same rules.
 */
using System;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Model;
using Xamarin.Forms;

namespace ZendeTix.Core
{
    public sealed class AvatarUtility
    {
        /// <summary>
        /// Path string of the default avatar; DefaultAavatar loads this same file as an
        /// ImageSource.
        /// </summary>
        public static string DefaultAavatarUrl
        {
            get { return ResHelper.Path + "defaultavatar.png"; }
        }

        public static ImageSource DefaultAavatar
        {
            get
            {
                return ImageSource.FromFile(ResHelper.Path + "defaultavatar.png");
            }
        }

        /// <summary>
        /// Null or empty input yields the default image. A value starting with http in any letter
        /// case (so https too) loads from the web. Anything else is a file name appended to
        /// ResHelper.Path, so "me.png" becomes ResHelper.Path + "me.png".
        /// </summary>
        public static ImageSource GetAvatar(string imgUrl)
        {
            ImageSource avatar = DefaultAavatar;

            if (!string.IsNullOrEmpty(imgUrl))
            {
                if (imgUrl.ToLower().StartsWith("http"))
                {
                    avatar = ImageSource.FromUri(new Uri(imgUrl));
                }
                else
                {
                    avatar = ImageSource.FromFile(ResHelper.Path + imgUrl);
                }
            }

            return avatar;
        }

        /// <summary>
        /// Both arguments must be non-null. A SenderId equal to the order's FarmerID selects
        /// FarmerHeadImage, and any other sender gets ExpertHeadImage. An empty chosen image leaves
        /// the default.
        /// </summary>
        public static ImageSource GetChatAvatar(ChatMessage message, ServiceOrderModel order)
        {
            ImageSource avatar = DefaultAavatar;

            if (message.SenderId == order.FarmerID)
            {
                if (!string.IsNullOrEmpty(order.FarmerHeadImage))
                {

                    if (order.FarmerHeadImage.ToLower().StartsWith("http"))
                    {
                        avatar = ImageSource.FromUri(new Uri(order.FarmerHeadImage));
                    }
                    else
                    {
                        avatar = ImageSource.FromFile(ResHelper.Path + order.FarmerHeadImage);
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(order.ExpertHeadImage))
                {
                    if (order.ExpertHeadImage.ToLower().StartsWith("http"))
                    {
                        avatar = ImageSource.FromUri(new Uri(order.ExpertHeadImage));
                    }
                    else
                    {
                        avatar = ImageSource.FromFile(ResHelper.Path + order.ExpertHeadImage);
                    }
                }
            }

            return avatar;
        }
    }
}
