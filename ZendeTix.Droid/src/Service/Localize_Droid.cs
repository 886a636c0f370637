using System.Globalization;
using System.Threading;
using ZendeTix.Core.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(ZendeTix.Droid.Service.Localize_Droid))]
namespace ZendeTix.Droid.Service
{
    public class Localize_Droid : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentUICulture;

        /// <summary>
        /// Sets both formatting and UI culture, but only on the calling thread. Other threads keep
        /// their own cultures.
        /// </summary>
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
