/*
 * Popup page that asks for a network password, checks it and passes it to the callback given at
 * construction, then closes every open popup. Closing the background or the close button also
 * closes every popup, while the hardware back button is swallowed.
 */
using ZendeTix.Core.Interface;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Resx;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetNetworkPasswordPage : PopupPage
    {
        private Action<string> SetPassword;

        public SetNetworkPasswordPage(Action<string> action)
        {
            InitializeComponent();
            SetPassword = action;
        }

        public void Toast(string sMessage)
        {
            DependencyService.Get<IToast>().Send(sMessage);
        }

        void OnLogin(object sender, EventArgs e)
        {
            string pwd = PasswordEntry.Text;

            if (StringHelper.IsNullOrEmpty(pwd))
            {
                Toast(AppResources.Language_NetworkNameOrWIFIPasswordCannotBeEmpty);
                return;
            }

            string reg = string.Empty;

            reg = "^[a-zA-Z0-9][^//\\\uFF00-\uFFFF]+$";

            // The password must start with an ASCII letter or digit and have at least one more
            // character, none of which is '/' or in U+FF00–U+FFFF; "a" alone fails.
            if (!System.Text.RegularExpressions.Regex.IsMatch(pwd, reg))
            {
                Toast(AppResources.Language_henchanga);
                return;
            }

            // The callback runs before the popups close.
            SetPassword?.Invoke(pwd);
            CloseAllPopup();
        }

        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();
            // Returning false leaves closing to PopAllAsync.
            return false;
        }

        private async void CloseAllPopup()
        {
            await PopupNavigation.Instance.PopAllAsync(true);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes back, keeping the popup open.
            return true;
        }
    }
}
