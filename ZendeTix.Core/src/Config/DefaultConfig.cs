using ZendeTix.Core.Interface;
using Xamarin.Forms;


// Global default confing
namespace ZendeTix.Core.Config
{
    public class DefaultConfig
    {
        /// <summary>
        /// Determines whether this instance is iphone x device.
        /// </summary>
        /// <returns><c>true</c> if this instance is iphone x device; otherwise, <c>false</c>.</returns>
        public static bool IsIphoneXDevice
        {
            get
            {
                if (ScreenHeight == 812 && ScreenWidth == 375)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Resolves IDisplayService on every read. Throws if no platform implementation is
        /// registered.
        /// </summary>
        public static double ScreenWidth
        {
            get
            {
                IDisplayService displayService = DependencyService.Get<IDisplayService>();
                return displayService.WidthRequestInInches(displayService.ScreenWidthInches());
            }
        }

        public static double ScreenHeight
        {
            get
            {
                IDisplayService displayService = DependencyService.Get<IDisplayService>();

                return displayService.HeightRequestInInches(displayService.ScreenHeightInches());
            }
        }
    }
}
