/*
 * Shows the signed-in user's account details through a view model that is refreshed each time the
 * page appears, and sends taps to the pages for editing the nickname, QR code, password, phone and
 * email. Logout first asks for confirmation, then clears stored login info, the local database,
 * the session and the API token, broadcasts "Logout", pushes the login page and closes the
 * websocket.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Shared.ViewModel;
using FormsToolkit;
using Acr.UserDialogs;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Helpers.Settings;
using ZendeTix.Core.Util;
using ZendeTix.Core.Control;
using ZendeTix.Core.Helper;
namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyInfoListPage : ContentPage
    {
        MyViewInfoListModel vm;
        /// <summary>
        /// Casts BindingContext once and caches it, so a BindingContext set later is not picked up.
        /// </summary>
        MyViewInfoListModel ViewModel
        {
            get { return vm ?? (vm = BindingContext as MyViewInfoListModel); }
        }
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        public MyInfoListPage()
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            this.BindingContext = new MyViewInfoListModel();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including when returning from the edit pages pushed below.
            await ViewModel.ExecuteRefreshCommandAsync();
        }

        void Quit_Clicked(object sender, System.EventArgs e)
        {
            var confirmConfig = new ConfirmConfig()
            {
                Message = AppResources.Language_ConfirmLogout,
                Title = AppResources.Language_AppName,
                OkText = AppResources.Language_Confirm,
                CancelText = AppResources.Language_Cancel,
                OnAction = (confirm) =>
                {
                    // Cleared whether the user confirms or cancels.
                    IsBusy = false;
                    if (confirm)
                    {
                        // The logout steps are posted to the main thread because they end by
                        // pushing a page.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var account = new UserInfo();
                            var loginInfo = account.GetLoginInfo();
                            // Only when login info is stored: AutoLogin is turned off and saved
                            // before the record is deleted.
                            if (loginInfo.IsNotNullOrEmpty())
                            {
                                loginInfo.AutoLogin = false;
                                account.SetLoginInfo(loginInfo);
                                account.Delete();
                            }

                            // From here on the in-memory login flag, the database, the session and
                            // the token are cleared before other code gets the "Logout" message.
                            App.LoginStats = false;
                            BaseDB.ClearData();
                            //清空用户信息
                            UserSession.Clear();
                            Shared.Helpers.Settings.ApiTokenSettings.UpdateApiToken(null);
                            MessagingService.Current.SendMessage("Logout");
                            // The websocket is closed only after this push finishes.
                            await Navigation.PushAsync(new LoginPage());
                            //注销后关闭webSocket
                            App._ws.Close();
                        });
                    }
                }

            };
            UserDialogs.Instance.Confirm(confirmConfig);
        }
        async void ModifyName_Tapped(object sender, System.EventArgs e)
        {
            await NavigationHelper.PushAsync(Navigation, new NickNamePage(), false);
        }


        async void QrCode_Tapped(object sender, System.EventArgs e)
        {
            // The QR page is built from the session's udid.
            await NavigationHelper.PushAsync(Navigation, new MyQRCodePage(UserSession.udid), false);
        }
        async void ChangePassword_Tapped(object sender, System.EventArgs e)
        {
            await NavigationHelper.PushAsync(Navigation, new ChangePasswordPage(), false);
        }
        async void BindPhone_Tapped(object sender, System.EventArgs e)
        {
            // With no phone number on the session, BindingNumberPage2 opens; otherwise
            // BindingNumberPage1 opens.
            if (StringHelper.IsNullOrEmpty(UserSession.phonenumber))
            {
                await NavigationHelper.PushAsync(Navigation, new BindingNumberPage2(), false);
            }
            else
            {
                await NavigationHelper.PushAsync(Navigation, new BindingNumberPage1(), false);
            }
        }
        async void BindingEmail_Tapped(object sender, System.EventArgs e)
        {
            // The email choice follows the same rule: an empty email opens BindingEmailPage2,
            // otherwise BindingEmailPage1.
            if (StringHelper.IsNullOrEmpty(UserSession.email))
            {
                await NavigationHelper.PushAsync(Navigation, new BindingEmailPage2(), false);
            }
            else
            {
                await NavigationHelper.PushAsync(Navigation, new BindingEmailPage1(), false);
            }
        }
    }

}
