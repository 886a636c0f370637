/*
 * Shows three tabbed lists (devices, splicing, clusters) bound to a DeviceListViewModel that the
 * page creates for itself. The segmented control wired in InitViews picks which list is visible
 * and stores the tab index in the view model. RefreshPage then runs the view model's refresh
 * command only when the current time has passed that tab's next-refresh time, and OnAppearing
 * updates the network flag before making the same check. The toolbar and delete handlers both
 * branch on the stored tab index: they either add, toast or open an editor, or they confirm a
 * delete with tab-specific text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZendeTix.Core.Helper;
using ZendeTix.Shared.Helper;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.ViewModel;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceListPage : ContentPage
    {
        DeviceListViewModel vm;
        /// <summary>
        /// Caches the BindingContext cast on first use. If the context is not a DeviceListViewModel
        /// this stays null, and once cached it is not read again if BindingContext is replaced
        /// later.
        /// </summary>
        DeviceListViewModel ViewModel => vm ?? (vm = (BindingContext as DeviceListViewModel));
        public bool bScan = true;

        public DeviceListPage()
        {
            InitializeComponent();

            // Set before InitViews so that the first read of ViewModel, whether from a handler or
            // from OnAppearing, resolves to this instance.
            BindingContext = new DeviceListViewModel();
            On<iOS>().SetUseSafeArea(true);
            InitViews();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Only NetworkAccess.Internet counts as online; local, constrained or unknown access
            // all set NetworkUnavailable to true.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                ViewModel.NetworkUnavailable = false;
            }
            else
            {
                ViewModel.NetworkUnavailable = true;
            }

            RefreshPage();
        }
        private void InitViews()
        {
            //根布局背景颜色
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);

            // The order of the titles fixes the indices 0, 1 and 2 that the switch below and the
            // other handlers use.
            record_selected.Titles = new List<string> { AppResources.Language_Device, AppResources.Language_Splicing, AppResources.Language_Clusters };
            record_selected.SelectedEvent += (sender, e) =>
            {
                // The selected event passes the tab index as the sender, so it is unboxed here.
                // Index 1 hides every list and only shows a toast.
                int selectIndex = (int)sender;
                switch (selectIndex)
                {
                    case 0:
                        listDevice.IsVisible = true;
                        listMerge.IsVisible = false;
                        listHouse.IsVisible = false;
                        break;
                    case 1:
                        ViewModel.Toast(AppResources.Language_CGNJJKF);
                        listDevice.IsVisible = false;
                        listMerge.IsVisible = false;
                        listHouse.IsVisible = false;
                        break;
                    case 2:
                        listDevice.IsVisible = false;
                        listMerge.IsVisible = false;
                        listHouse.IsVisible = true;
                        break;
                    default:
                        break;
                }
                // The index is stored before RefreshPage because RefreshPage picks its deadline by
                // this value; for example, switching to tab 2 checks NextRefreshTime2.
                ViewModel.SelectedTabIndex = selectIndex;
                RefreshPage();
            };

            //加载页面
            listDevice.ItemSelected += async (a, c) =>
            {
                reDevsApiModel model = listDevice.SelectedItem as reDevsApiModel;

                // Clearing the selection lets the same row be tapped again. Clearing it also
                // raises ItemSelected again with a null item, which the check below ignores.
                listDevice.SelectedItem = null;
                if (model == null)
                {
                    return;
                }

                //短暂延迟，显示选定状态
                await Task.Delay(25);

                // The edit view model receives both the tapped device and this page's view model.
                await NavigationHelper.PushAsync(Navigation, new DeviceEditPage(new DeviceEditViewModel(model, ViewModel)), false);
            };
            //加载页面
            listMerge.ItemSelected += async (a, c) =>
            {
                reMergeApiModel model = listMerge.SelectedItem as reMergeApiModel;

                listMerge.SelectedItem = null;
                if (model == null)
                {
                    return;
                }

                //短暂延迟，显示选定状态
                await Task.Delay(25);

                await NavigationHelper.PushAsync(Navigation, new MergeDetailsPage(model), false);
            };
            //加载页面
            listHouse.ItemSelected += async (a, c) =>
            {
                reHouseBaseApiModel model = listHouse.SelectedItem as reHouseBaseApiModel;

                listHouse.SelectedItem = null;
                if (model == null)
                {
                    return;
                }

                //短暂延迟，显示选定状态
                await Task.Delay(25);

                await NavigationHelper.PushAsync(Navigation, new HouseEditPage(model), false);
            };
        }

        private void RefreshPage()
        {
            //当前时间超过刷新时间则执行刷新
            bool needRefresh = false;
            switch (ViewModel.SelectedTabIndex)
            {
                case 0:
                    // Refresh happens only after the stored deadline; a deadline of 10:00 checked
                    // at 10:01 refreshes, while at 9:59 it does not.
                    needRefresh = DateTime.Now > (ViewModel?.NextRefreshTime0 ?? DateTime.Now);
                    break;
                case 1:
                    needRefresh = DateTime.Now > (ViewModel?.NextRefreshTime1 ?? DateTime.Now);
                    break;
                case 2:
                    needRefresh = DateTime.Now > (ViewModel?.NextRefreshTime2 ?? DateTime.Now);
                    break;
                // An index outside 0 to 2 leaves needRefresh false, so nothing is refreshed.
                default:
                    break;
            }
            if (needRefresh)
            {
                ViewModel.RefreshCommand.Execute(null);
            }
        }

        private void ToolbarItemClicked(object sender, EventArgs e)
        {
            ToolbarItemClicked();
        }

        private async void ToolbarItemClicked()
        {
            int selectIndex = ViewModel.SelectedTabIndex;
            switch (selectIndex)
            {
                case 0:
                    //明确申请权限
                    var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    // A request is made only if either permission is missing. Both permissions are
                    // then requested together, and both statuses are replaced with the results.
                    if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                    {
                        //获取所愿权限的权限请求结果
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });//申请多项(必须申请这两项)
                        cameraStatus = results[Permission.Camera];
                        storageStatus = results[Permission.Storage];
                    }

                    // Adding a device needs both permissions granted; otherwise a toast is shown
                    // on the main thread and the app settings are opened.
                    if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                    {
                        ViewModel.AddCommand.Execute(null);
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ViewModel.Toast(AppResources.Language_PermissionsDenied);
                            CrossPermissions.Current.OpenAppSettings();
                        });
                    }

                    break;
                case 1:
                    ViewModel.Toast(AppResources.Language_CGNJJKF);

                    break;
                case 2:
                    // Passes null where a row tap would pass the selected house model.
                    await NavigationHelper.PushAsync(Navigation, new HouseEditPage(null), false);
                    break;
                default:
                    break;
            }
        }

        //删除
        private void DeviceDeleteClicked(object sender, EventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            // The menu item's CommandParameter carries the row id. It is later parsed with
            // int.Parse from its string form, so a non-numeric id throws inside the confirm
            // callback.
            object id = mi.CommandParameter;

            var config = new ConfirmConfig
            {
                Message = AppResources.Language_DetermineDeleteDevice,
                Title = AppResources.Language_AppName,
                OkText = AppResources.Language_Confirm,
                CancelText = AppResources.Language_Cancel,
                OnAction = result =>
                {
                    if (result)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            UserDialogs.Instance.ShowLoading("Loading...");
                            // ContinueWith runs whether the delete completes, faults or is
                            // cancelled, so the loading indicator is hidden in every case.
                            await ViewModel.DeleteCommandAsync(int.Parse(id.ToString())).ContinueWith((data) =>
                            {
                                UserDialogs.Instance.HideLoading();
                            });
                        });
                    }
                }
            };
            // Overwrites the message set in the initializer with tab-specific text. Tab 0 gets the
            // same text again, and an unknown index keeps the device message.
            switch (ViewModel.SelectedTabIndex)
            {
                case 0:
                    config.Message = AppResources.Language_DetermineDeleteDevice;
                    break;
                case 1:
                    config.Message = AppResources.Language_DetermineDeleteSplicing;
                    break;
                case 2:
                    config.Message = AppResources.Language_DetermineDeleteClusters;
                    break;
                default:
                    break;
            }
            // Only shows the dialog; the delete itself happens in OnAction and only when the user
            // confirms.
            UserDialogs.Instance.Confirm(config);
        }
    }
}
