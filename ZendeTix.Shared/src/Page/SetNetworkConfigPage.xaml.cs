/*
 * Popup that collects a network name and password, checks both and passes them to the callback
 * given at construction, then closes every open popup. When the page appears, it fills the name
 * field with the current SSID if a Wi‑Fi connection profile is present. The close button, a
 * background tap and a successful confirm all close through CloseAllPopup.
 */
using ZendeTix.Shared.Resx;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ZendeTix.Core.Util;
using ZendeTix.Core.Interface;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetNetworkConfigPage : PopupPage
    {
        private Action<String, String> SelectNetworkAction;

        public SetNetworkConfigPage(Action<String, String> action)
        {
            InitializeComponent();
            SelectNetworkAction = action;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Device.BeginInvokeOnMainThread(() =>
            {
                if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
                {
                    UsernameEntry.Text = DependencyService.Get<IWifi>().SSID();
                }
            });
        }

        public void Toast(String sMessage)
        {
            DependencyService.Get<IToast>().Send(sMessage);
        }

        private void OnConfirm_Clicked(object sender, EventArgs e)
        {
            String username = UsernameEntry.Text;
            String password = PasswordEntry.Text;


            var ssidPattern = string.Empty;

            // A name passes if it has one or more letters, digits, underscores, hyphens,
            // whitespace, plus signs or dots, so "Home-Net 5G" matches and "Café" does not.
            ssidPattern = @"^[0-9a-zA-Z_\-\s+\.]{1,}$";
            if (StringHelper.IsNullOrEmpty(username) || StringHelper.IsNullOrEmpty(password))
            {

                Toast(AppResources.Language_NetworkNameOrWIFIPasswordCannotBeEmpty);
                return;
            }
            else if (!System.Text.RegularExpressions.Regex.IsMatch(username, ssidPattern))
            {
                Toast(AppResources.Language_henchang123);
                return;
            }
          
            string pwdPattern = string.Empty;
            // The password must start with an ASCII letter or digit and then have at least one
            // more character that is neither '/' nor in U+FF00–U+FFFF, so "a" fails and "a1b2"
            // passes.
            pwdPattern = "^[a-zA-Z0-9][^//\\\uFF00-\uFFFF]+$";

            if (!System.Text.RegularExpressions.Regex.IsMatch(password, pwdPattern))
            {
                Toast(AppResources.Language_henchanga);
                return;
            }

            // This runs only after every check passes; a null callback is skipped, but the popups
            // still close.
            SelectNetworkAction?.Invoke(username, password);
            CloseAllPopup();
        }

        void ChangeWifi_Clicked(object sender, EventArgs e)
        {
        }

        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        //close Interaction
        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();

            // Returning false stops the library from closing the popup itself and leaves that to
            // CloseAllPopup.
            return false;
        }

        private async void CloseAllPopup()
        {
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
