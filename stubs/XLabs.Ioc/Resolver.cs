// Stand-in for the XLabs.Ioc package (not served here): Resolve hands on to Xamarin.Forms'
// DependencyService, where the platform registers its services.
using Xamarin.Forms;

namespace XLabs.Ioc
{
    public static class Resolver
    {
        public static T Resolve<T>() where T : class => DependencyService.Get<T>();
    }
}
