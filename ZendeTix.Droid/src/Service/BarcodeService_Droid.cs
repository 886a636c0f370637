using ZendeTix.Core.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(ZendeTix.Droid.Service.BarcodeService_Droid))]
namespace ZendeTix.Droid.Service
{
    /// <summary>
    /// Registered as the Android implementation for DependencyService and adds no members of its
    /// own.
    /// </summary>
    public class BarcodeService_Droid : IBarcodeService
    {
    }
}
