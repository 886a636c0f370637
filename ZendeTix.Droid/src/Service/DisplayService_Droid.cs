using ZendeTix.Core.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(ZendeTix.Droid.Service.DisplayService_Droid))]
namespace ZendeTix.Droid.Service
{
    /// <summary>
    /// The screen in pixels; inches turn into Forms units through the density.
    /// </summary>
    public class DisplayService_Droid : IDisplayService
    {
        /// <summary>
        /// Read from the application context on every access, so each value reflects the current
        /// metrics.
        /// </summary>
        static Android.Util.DisplayMetrics Metrics => Android.App.Application.Context.Resources.DisplayMetrics;

        public int Width => Metrics.WidthPixels;
        public int Height => Metrics.HeightPixels;
        public double Xdpi => Metrics.Xdpi;
        public double Ydpi => Metrics.Ydpi;

        /// <summary>
        /// Converts physical inches into density-independent Forms units. For example, 2 inches at
        /// 320 xdpi and density 2.0 gives 2 * 320 / 2.0 = 320 units.
        /// </summary>
        public double WidthRequestInInches(double inches) => inches * Xdpi / Metrics.Density;
        public double HeightRequestInInches(double inches) => inches * Ydpi / Metrics.Density;
    }
}
