/*
 * Popup page that collects a network name and password, then hands them to the callback given at
 * construction. When a Wi‑Fi profile is present, the name field is pre-filled with the SSID from
 * the IWifi platform service. OnLogin validates both fields with regexes and shows a toast for the
 * first failure. On success it invokes the callback and then closes every open popup. The close
 * button and background taps also close every popup, but the hardware back button does not.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ZendeTix.Core.Interface;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Resx;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetNetworkConfigEditPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// May be null, hence the null-conditional invoke; it only ever receives values that passed
        /// every check in OnLogin.
        /// </summary>
        private Action<string, string> SelectNetworkAction;

        public SetNetworkConfigEditPage(Action<string, string> action)
        {
            InitializeComponent();
            SelectNetworkAction = action;

           
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on the main thread because it writes to the entry's Text.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
                {
                    this.UsernameEntry.Text = DependencyService.Get<IWifi>().SSID();
                }
            });
        }

        public void Toast(string sMessage)
        {
            DependencyService.Get<IToast>().Send(sMessage);
        }

        private void OnLogin(object sender, EventArgs e)
        {
          
            string username = this.UsernameEntry.Text;
            string password = this.PasswordEntry.Text;
            try
            {
                // Checked before the regexes so they never receive null.
                if (StringHelper.IsNullOrEmpty(username) || StringHelper.IsNullOrEmpty(password))
                {
                    Toast(AppResources.Language_NetworkNameOrWIFIPasswordCannotBeEmpty);
                    return;
                }
                //数字、字母、“-”，“+”，“_”，“.”和空格组成
                String regWifiName = string.Empty;
                regWifiName = @"^[0-9a-zA-Z-_\s+\.]{1,}$";
                if (!Regex.IsMatch(username, regWifiName))
                {
                    Toast(AppResources.Language_henchang123);
                    return ;
                }
                //首字符为数字或字母，其后不含“/”和全角字符
                String regPWD = string.Empty;
                // The first character must be an ASCII letter or digit, followed by at least one
                // character outside "/" and U+FF00–U+FFFF. Examples: "a1" passes, while "a" fails
                // because + needs one more character.
                regPWD = @"^[a-zA-Z0-9][^//\uFF00-\uFFFF]+$";
                if (!Regex.IsMatch(password, regPWD))
                {
                    Toast(AppResources.Language_henchanga);
                    return ;
                }
                // The callback runs before the popup stack is cleared.
                SelectNetworkAction?.Invoke(username,password);
                CloseAllPopup();
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();

        }
        // Invoked when background is clicked
        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();
            return false;
        }
        private async void CloseAllPopup()
        {
            // Pops every popup on the stack, not just this page; callers don't await it.
            await PopupNavigation.Instance.PopAllAsync();
        }

        // Invoked when hardware back button is pressed
        protected override bool OnBackButtonPressed()
        {
            // 如果重写此方法使Popup页面不消失
            return true;
        }
    }
}
