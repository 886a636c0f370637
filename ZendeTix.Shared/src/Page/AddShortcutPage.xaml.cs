/*
 * Popup page for adding a shortcut. It takes the chosen category and device, sends an
 * "AddShortcut" request, and, when a shortcut comes back, passes it to the callback given to the
 * constructor and closes every open popup. An ApiResult reply is turned into a toast chosen by its
 * error code. The close button, the back-button event handler and a background tap all close
 * through CloseAllPopup.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using ZendeTix.Core.Service;
using ZendeTix.Shared.Business;
using ZendeTix.Core.Util;
using ZendeTix.Core;
using ZendeTix.Core.Helper;
using ZendeTix.Shared.Resx;
using ZendeTix.Core.Control;
using ZendeTix.Core.Interface;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddShortcutPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        AddShortcutViewModel vm;
        Action<reShortCut> action;
        public HomePageViewModel parentVM;

        AddShortcutViewModel ViewModel
        {
            get
            {
                // Casts BindingContext once and caches it. If the context is not an
                // AddShortcutViewModel, null is returned and the cast is tried again on the next
                // read.
                return vm ?? (vm = BindingContext as AddShortcutViewModel);
            }
        }

        public void Toast(string sMessage)
        {
            DependencyService.Get<IToast>().Send(sMessage);
        }

        public AddShortcutPage(Action<reShortCut> action)
        {
            InitializeComponent();
            BindingContext = new AddShortcutViewModel();
            // Callback that receives the created shortcut. It may be null, which is why the call
            // below uses ?.Invoke.
            this.action = action;
        }

        async void OnLogin(object sender, EventArgs e)
        {
            ListType.Unfocus();
            KeyValue type = ListType.SelectedItem as KeyValue;
            DeviceModel device = ListDeviceModel.SelectedItem as DeviceModel;
            // The category must have a non-empty Value. Its Key is what gets sent as Type.
            if (type == null || type.Value.IsNullOrEmpty())
            {
                Toast(AppResources.Language_TheCategoryCannotBeEmpty);
                return;
            }
            if (device.IsNullOrEmpty())
            {
                Toast(AppResources.Language_PleaseSelectName);
                return;
            }
            // Request payload: the session user, the category key converted to an int, the device
            // id and name, and the local creation time.
            var item = new
            {
                UserId = UserSession.id,
                Type = type.Key.ObjToInt(),
                DeviceId = device.Id,
                CreateTime = DateTime.Now,
                Name = device.Name
            };
            var result = await BusinessService.Request("AddShortcut", item);
            if (result.Exception == null)
            {
                // An ApiResult reply means an error code. Any other reply is turned into a string
                // and deserialized as the new shortcut.
                var apiResult = result.Message as ApiResult;
                if (apiResult == null)
                {
                    var shortCut = JsonHelper.Deserialize<reShortCut>(result.Message.ObjToStr());
                    if (shortCut.IsNotNullOrEmpty())
                    {
                        // The callback runs before the popups close, so the caller gets the
                        // shortcut first.
                        action?.Invoke(shortCut);
                        CloseAllPopup();
                    }
                    else
                    {
                        Toast(AppResources.Language_TheNewFailure);
                    }
                }
                else
                {
                    // Only these two codes show a message. Any other code, or a request exception,
                    // leaves the page open with no toast.
                    if (apiResult.errcode == "1052")
                    {
                        Toast(AppResources.Language_ExistentShortcut);
                    }
                    if (apiResult.errcode == "1027")
                    {
                        Toast(AppResources.Language_ShortCutOutOfLimit);
                    }
                }
            }
        }

        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        void OnBackButtonPressed(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();
            // Returning false stops the base class from popping the page itself, since
            // CloseAllPopup has already popped every popup.
            return false;
        }

        async void CloseAllPopup()
        {
            ListType.Unfocus();
            await PopupNavigation.Instance.PopAllAsync(true);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the hardware back press as handled, so it does not close the
            // popup.
            return true;
        }

    }
}
