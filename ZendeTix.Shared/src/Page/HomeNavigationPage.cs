/*
 * Navigation root that, whenever it appears on Android, either restores a saved auto-login into
 * the session and loads the group list, or pushes LoginPage without animation when no usable login
 * exists. On Android the back button is also kept from popping LoginPage off the stack.
 */
using System;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Shared.Helpers.Settings;

namespace ZendeTix.Shared.Page
{
    public class HomeNavigationPage : NavigationPage
	{
        public HomeNavigationPage(Xamarin.Forms.Page root) : base(root)
        {
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Other platforms skip the whole login check here.
            if (Device.RuntimePlatform == Device.Android)
            {
                // An empty token setting goes straight to LoginPage; only a non-empty one leads to
                // reading the saved login.
                if (StringHelper.IsNotNullOrEmpty(ApiTokenSettings.Current.AccessToken))
                {
                    var login = new UserInfo().GetLoginInfo();

                    // Any one of a missing saved login, an empty saved token or auto-login turned
                    // off is enough to require a fresh log-in.
                    if (StringHelper.IsNullOrEmpty(login) || StringHelper.IsNullOrEmpty(login.AccessToken) || !login.AutoLogin)
                    {
                        // The push is posted to the main thread, so this await ends once the push
                        // is queued, not when LoginPage is shown.
                        await System.Threading.Tasks.Task.Run(() =>
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await App.Navigation.PushAsync(new LoginPage(), false);
                            });
                        });
                    }
                    else
                    {
                        // Restores the saved login into the session; the API token comes from
                        // the saved login, not the token setting checked above.
                        App.LoginStats = true;
                        UserSession.id = login.id.ToString();
                        UserSession.nickname = login.nickname;
                        UserSession.avatarurl = login.avatarurl;
                        UserSession.phonenumber = login.phonenumber;
                        UserSession.username = login.username;
                        UserSession.city = login.city;
                        UserSession.country = login.country;
                        UserSession.province = login.province;
                        Constants.ApiToken = login.AccessToken;
                        UserSession.email = login.email;
                        UserSession.udid = login.udid;
                        // Group shortcuts on Home open groups from this list, as after a log-in.
                        await DB.BaseDB.GetHouseList(1, 999);
                    }
                }
                else
                {
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await App.Navigation.PushAsync(new LoginPage(), false);
                        });
                    });
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Only LoginPage on Android is special-cased; returning false without calling the base
            // skips the pop and leaves the press to the platform.
            if (Device.RuntimePlatform == Device.Android && CurrentPage is LoginPage)
            {
                return false;
            }
            return base.OnBackButtonPressed();
        }
    }
}
