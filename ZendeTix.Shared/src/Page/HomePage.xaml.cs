/*
 * Code-behind for the home page, which lists shortcuts held in HomePageViewModel. When the page
 * appears it records network state and, for a logged-in user, refreshes once the view model's
 * refresh time has passed. Tap handlers add entries (after camera and storage permissions), open
 * network settings, add shortcuts through a popup, delete shortcuts after a confirmation, and open
 * a detail page chosen by shortcut type. Each handler reports caught exceptions to App Center
 * Crashes, tagged with this class and the handler name.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using ZendeTix.Shared.ViewModel;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using ZendeTix.Shared.Resx;
using ZendeTix.Core.Helper;
using Acr.UserDialogs;
using ZendeTix.Shared.DB;
using ZendeTix.Core.Util;
using Rg.Plugins.Popup.Services;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;
using Xamarin.Essentials;


namespace ZendeTix.Shared.Page
{
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Cached view model. It is read lazily from BindingContext; if the context is not a
        /// HomePageViewModel, the cast yields null and the lookup is retried on the next access.
        /// </summary>
        HomePageViewModel vm;
        HomePageViewModel ViewModel => vm ?? (vm = BindingContext as HomePageViewModel);
        public HomePage()
        {
            InitializeComponent();
            // Set before any handler runs, so the ViewModel property resolves to this instance.
            BindingContext = new HomePageViewModel();

            // Keeps iOS content inside the safe area, clear of the notch and home indicator.
            On<iOS>().SetUseSafeArea(true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Re-evaluated on every appearance. Only full Internet access counts as available;
            // values such as Local or ConstrainedInternet set NetworkUnavailable to true.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                ViewModel.NetworkUnavailable = false;
            }
            else
            {
                ViewModel.NetworkUnavailable = true;
            }
            
            // Refreshing is skipped until App.LoginStats reports a login.
            if (App.LoginStats)
            {
                RefreshPage();
            }

        }




        void RefreshPage()
        {            
            // Tags attached to any error tracked from this method; every handler builds the same
            // pair with its own command name.
            var properties = new Dictionary<string, string>
            {
                {"Class","HomePage" },
                {"Command","RefreshPage" }
            };
            try
            {
                // NextRefreshTime is compared as a nullable value, so a null view model makes the
                // comparison false and nothing runs. Example: if NextRefreshTime is 10:05 and the
                // page appears at 10:06, the refresh command executes; at 10:04 it does not.
                if (DateTime.Now > ViewModel?.NextRefreshTime)
                {
                    ViewModel.RefreshCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, properties);
            }

        }



        /// <summary>toolbar + 点击事件
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void ToolbarItemClicked(object sender, EventArgs e)
        {
            var properties = new Dictionary<string, string>
            {
                {"Class","HomePage" },
                {"Command","ToolbarItemClicked" }
            };
            try
            {
                //检查权限
                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);


                // Permissions are requested only when at least one is missing, and both are
                // requested in a single call.
                if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Storage);
                    // The statuses are replaced with the request results, so the check below uses
                    // the user's answer rather than the earlier state.
                    cameraStatus = results[Permission.Camera];
                    storageStatus = results[Permission.Storage];
                }

                // The add command runs only when both camera and storage are granted; a single
                // denial leads to the settings path.
                if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                {
                    ViewModel.AddCommand.Execute(null);
                }
                else
                {
                    // The toast and the jump to the app's settings screen are marshalled to the UI
                    // thread, because this code resumes after awaits.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ViewModel.Toast(AppResources.Language_PermissionsDenied);
                        CrossPermissions.Current.OpenAppSettings();

                    });
                }

            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex, properties);
            }
            
        }

        /// <summary>新增 网网设置按钮
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void SetNetworkConfig_Tapped(object sender, EventArgs e)
        {
            var properties = new Dictionary<string, string>
            {
                {"Class","HomePage" },
                {"Command","SetNetworkConfig_Tapped" }
            };
            try
            {
                // Opens the list of network configurations on the page's navigation stack.
                await NavigationHelper.PushAsync(Navigation, new SetNetworkConfigListPage());
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, properties);
            }

        }
        /// <summary>新增 按钮添加捷径
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async private void AddShortcut_Tapped(object sender, EventArgs e)
        {
            var properties = new Dictionary<string, string>
            {
                {"Class","HomePage" },
                {"Command","AddShortcut_Tapped" }
            };
            try
            {
                // The AddShortcut method below is handed to the popup page's constructor as a
                // callback, and the popup is pushed with animation.
                var AddShortcutPage = new AddShortcutPage(AddShortcut);
                await PopupNavigation.Instance.PushAsync(AddShortcutPage, true);

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, properties);
            }
        }

        /// <summary>新增按钮添加捷径回调
        /// 
        /// </summary>
        /// <param name="model"></param>
        private void AddShortcut(Model.reShortCut model)
        {

            var properties = new Dictionary<string, string>
            {
                {"Class","HomePage" },
                {"Command","AddShortcut" }
            };
            try
            {
            // A null model adds nothing.
            if (model != null)
            {
                // Colour and image follow the shortcut type. Type 0 gets green, type 1 gets
                // orange, and type 2 or any other value falls to blue.
                if (model.type == 0)
                {
                    model.bgcolor = Color.FromHex("#02c158");

                    model.image11 = "green11";
                }
                else if (model.type == 1)
                {
                    model.bgcolor = Color.FromHex("#f49664");
                    model.image11 = "orange11";
                }
                else
                {
                    model.bgcolor = Color.FromHex("#19cabb");
                    model.image11 = "blue11";
                }
                    // The model is added to DeviceList only after its colour and image are set.
                    ViewModel.DeviceList.Add(model);
            }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, properties);
            }
        }


        /// <summary>设备点击事件-删除
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceDelete_Tapped(object sender, EventArgs e)
        {
            var properties = new Dictionary<string, string>
            {
                {"Class","HomePage" },
                {"Command","DeviceDelete_Tapped" }
            };
            try
            {
                // The tapped item arrives as the gesture's command parameter.
                var obj = (e as TappedEventArgs).Parameter;
                if (StringHelper.IsNullOrEmpty(obj))
                {
                    return;
                }
                // A parameter that is not a reShortCut becomes null here and is caught by the
                // second check.
                var model = obj as Model.reShortCut;
                if (StringHelper.IsNullOrEmpty(model))
                {
                    return;
                }
                // Nothing is deleted until the user confirms; OnAction receives true for OK and
                // false for Cancel.
                var cfg = new ConfirmConfig
                {
                    Message = AppResources.Language_AreYouSureAboutDeletingShortcuts,
                    Title = AppResources.Language_AppName,
                    OkText = AppResources.Language_Confirm,
                    CancelText = AppResources.Language_Cancel,
                    OnAction = action =>
                    {
                        if (action)
                        {
                            // The delete runs on the UI thread so the loading indicator and toast
                            // can be shown from it.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                try
                                {
                                    // The loading indicator is shown before the delete; both the
                                    // success and the failure paths hide it.
                                    UserDialogs.Instance.ShowLoading(null);
                                    // The continuation reads result.Result. If the delete task
                                    // faulted, that read throws, the awaited continuation faults,
                                    // and the catch below hides the loading indicator and shows
                                    // the failure toast. Otherwise the toast reports true as
                                    // success and false as failure.
                                    await ViewModel.ExecuteDeviceDeleteCommandAsync(model).ContinueWith(result =>
                                    {
                                        UserDialogs.Instance.HideLoading();
                                        ViewModel.Toast(result.Result ? AppResources.Language_DeleteSuccess : AppResources.Language_DeleteFailed);
                                    });
                                }
                                catch (Exception)
                                {
                                    UserDialogs.Instance.HideLoading();
                                    ViewModel.Toast(AppResources.Language_DeleteFailed);
                                }

                            });

                        }
                    }
                };
                UserDialogs.Instance.Confirm(cfg);

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, properties);
            }
        }
        /// <summary>设备点击事件-详情
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async private void DeviceDetail_Tapped(object sender, EventArgs e)
        {
            var properties = new Dictionary<string, string>
            {
                {"Class","HomePage" },
                {"Command","DeviceDetail_Tapped" }
            };
            try
            {
                var obj = (e as TappedEventArgs).Parameter;
                if (StringHelper.IsNullOrEmpty(obj))
                {
                    return;
                }
                var model = obj as Model.reShortCut;
                if (StringHelper.IsNullOrEmpty(model))
                {
                    return;
                }
                // Shortcut types map to sources in BaseDB: type 0 to devList, type 1 to mergeList
                // and type 2 to houseList. Any other type does nothing.
                switch (model.type)
                {
                    default:
                        break;
                    case 0:
                        // FirstOrDefault yields null when no device id equals originalid, and that
                        // null is passed to the page unchanged.
                        var dev = BaseDB.devList.FirstOrDefault(x => x.id == model.originalid);
                        await NavigationHelper.PushAsync(Navigation, new ControlDeviceDetailsPage(dev));
                        break;
                    case 1:
                        var merge = BaseDB.mergeList.FirstOrDefault(x => x.id == model.originalid);
                        // Merged entries open the same device detail page as single devices.
                        await NavigationHelper.PushAsync(Navigation, new ControlDeviceDetailsPage(merge));
                        break;
                    case 2:
                        var house = BaseDB.houseList.FirstOrDefault(x => x.id == model.originalid);
                        // Houses open a separate house detail page.
                        await NavigationHelper.PushAsync(Navigation, new ControlHouseDetailsPage(house));
                        break;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, properties);
            }
        }

    }
}
