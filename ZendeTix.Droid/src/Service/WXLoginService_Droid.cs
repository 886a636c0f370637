/*
 * Android login service. GetCode always returns an empty string, and Login opens PayActivity from
 * the current Forms activity.
 */
using ZendeTix.Core.Interface;
using Pay.Helper.Droid;
using Xamarin.Forms;

namespace ZendeTix.Droid.Service
{
    public class WXLoginService_Droid : IWXLoginService
    {
        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string GetCode()
        {
            return "";
        }

        public void Login()
        {
            Android.Content.Intent intent = new Android.Content.Intent();
            // The target activity is PayActivity, started from the current Forms context cast to
            // an Activity.
            intent.SetClass(Android.App.Application.Context, typeof(PayActivity));
            intent.SetFlags(Android.Content.ActivityFlags.ClearTop);
            intent.SetFlags(Android.Content.ActivityFlags.SingleTop);
            (Forms.Context as Android.App.Activity).StartActivity(intent);
        }
    }
}
