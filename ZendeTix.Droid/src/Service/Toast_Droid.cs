using Android.Widget;
using ZendeTix.Core.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(ZendeTix.Droid.Service.Toast_Droid))]
namespace ZendeTix.Droid.Service
{
    public class Toast_Droid : IToast
    {
        public void Send(string message)
        {
            // Uses the application context, so it can be called from a service as well as from an
            // activity.
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Short).Show();
        }
    }
}
