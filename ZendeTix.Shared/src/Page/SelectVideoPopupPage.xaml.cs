/*
 * A popup page that offers ways to choose a video and reports the chosen SelectVideoItemType to a
 * callback given at construction. Three tap handlers pass Video, Take or Pick to SelectVideo.
 * SelectVideo checks the camera permission and asks for it when it is not granted. If the request
 * is refused, it shows a toast, closes the popups and opens the app settings. Otherwise it invokes
 * the callback and closes every popup. A fourth handler opens the media page instead, without any
 * permission check or callback.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Services;

using ZendeTix.Core.Control;
using System.Collections.Generic;
using System.Linq;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using System.Threading.Tasks;
using ZendeTix.Core.Interface;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Page.My;
using ZendeTix.Core;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectVideoPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Optional; when null, a selection only closes the popups and reports nothing.
        /// </summary>
        Action<SelectVideoItemType> actionCallBack;
        public SelectVideoPopupPage(Action<SelectVideoItemType> actionCallBack = null)
        {
            InitializeComponent();

            this.actionCallBack = actionCallBack;

            // Keeps the popup content inside the iOS safe area.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
        }


        private async void Cancel_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAllAsync();
        }
        void SelectVideo_Tapped(object sender, EventArgs e)
        {
            SelectVideo(SelectVideoItemType.Video);
        }
        private void SelectVideo_Tapped1(object sender, EventArgs e)
        {
            SelectVideo(SelectVideoItemType.Take);
        }
        void SelectVideo_Tapped3(object sender, EventArgs e)
        {
            SelectVideo(SelectVideoItemType.Pick);
        }
        void SelectVideo_Tapped2(object sender, EventArgs e)
        {
            // The media page is pushed first, then all popups are closed.
            App.Navigation.PushAsync(new MyMediaPage());
            PopupNavigation.Instance.PopAllAsync();
        }
        async void SelectVideo(SelectVideoItemType type)
        {
            // On platforms other than iOS and Android this stays Unknown. The request branch then
            // leaves results null, the check below is false, and the flow reaches the callback
            // without a grant.
            var status = PermissionStatus.Unknown;
            if (Device.RuntimePlatform == Device.iOS)
            {
                status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            }

            if (status != PermissionStatus.Granted)
            {
                Dictionary<Permission, PermissionStatus> results = null;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                    status = results[Permission.Camera];
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                    status = results[Permission.Camera];
                }

                // Only a non-empty result from an actual request that was not granted stops the
                // flow here.
                if ((status != PermissionStatus.Granted) && (results != null) && results.Any())
                {
                    // On the UI thread: show the toast, wait 3000 ms, close all popups, then open
                    // the app settings.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        Xamarin.Forms.DependencyService.Get<IToast>().Send(Resx.AppResources.Language_PermissionsDenied);
                        await Task.Delay(3000);
                        await PopupNavigation.Instance.PopAllAsync();
                        CrossPermissions.Current.OpenAppSettings();
                    });
                    // The callback is skipped when permission was refused.
                    return;
                }
            }

            if (actionCallBack != null)
                actionCallBack(type);

            // Closes every popup on the stack, not only this page.
            PopupNavigation.Instance.PopAllAsync();
        }


    }
}
