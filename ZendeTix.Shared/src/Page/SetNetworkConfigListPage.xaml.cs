/*
 * Lets the user pick devices, splicing walls or clusters from three tabbed lists and push Wi-Fi
 * credentials to the devices behind the selection, in one of two ways. The server route opens an
 * edit popup whose callback, SelectNetwork, resolves the selection to device ids and sends a
 * single websocket request. The local route, SmartLink_Clicked then OnConfirm_Clicked, resolves
 * the selection to device identifiers and broadcasts the credentials from a timer. UDPReceived
 * counts the replies, which stop the run once every device has answered. The Cooee fields are
 * shared state between the confirm handler, the timer callback and the UDP handler, and a new
 * confirm resets them.
 */
using Acr.UserDialogs;
using AsNum.XFControls;
using DLToolkit.Forms.Controls;
using ZendeTix.Core;
using ZendeTix.Core.Control;
using ZendeTix.Core.Extension;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Interface;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.ViewModel;
using Plugin.Media;
using Plugin.Permissions;
using Rg.Plugins.Popup.Services;
using Sockets.Plugin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class SetNetworkConfigListPage : ContentPage
    {
        /// <summary>
        /// Backing field for ViewModel, which casts BindingContext on first use and keeps the
        /// result, so the constructor must set BindingContext before any handler reads ViewModel.
        /// </summary>
        SetNetworkConfigListViewModel vm;
        SetNetworkConfigListViewModel ViewModel =>
            vm ?? (vm = BindingContext as SetNetworkConfigListViewModel);

        /// <summary>
        /// Identifiers of the devices targeted by the current local broadcast; a new confirm clears
        /// and refills it.
        /// </summary>
        List<string> CooeeSendDevList = new List<string>();
        /// <summary>
        /// One entry per UDP reply decoded as text, with no deduplication, so two replies from one
        /// device count as two.
        /// </summary>
        List<string> CooeeSendReceivedList = new List<string>();
        /// <summary>
        /// Number of timer ticks in the current broadcast run; it chooses between the sending,
        /// waiting and finishing phases.
        /// </summary>
        int CooeeSendCount = 0;
        Timer CooeeTimer;
        /// <summary>
        /// Receiver kept so the next run can stop it before a new one starts listening on the same
        /// port.
        /// </summary>
        UdpSocketReceiver CooeeUdpReceiver;

        public SetNetworkConfigListPage()
        {
            InitializeComponent();
            BindingContext = new SetNetworkConfigListViewModel();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            // Runs after BindingContext is set, because the tab handler it attaches reads
            // ViewModel.
            InitViews();
        }

        private void InitViews()
        {
            record_selected.Titles = new List<string>() { AppResources.Language_Device, AppResources.Language_Splicing, AppResources.Language_Clusters };
            // The tab control passes the chosen index as the sender, so it is cast to int; an
            // index outside 0–2 changes no visibility but is still stored and drives the refresh
            // check.
            record_selected.SelectedEvent += (object sender, EventArgs e) =>
            {
                int index = (int)sender;
                switch (index)
                {
                    case 0:
                        listDevice.IsVisible = true;
                        listMerge.IsVisible = false;
                        listHouse.IsVisible = false;
                        DataSelectAll.IsVisible = true;
                        MergeSelectAll.IsVisible = false;
                        HouseSelectAll.IsVisible = false;
                        break;
                    case 1:
                        listDevice.IsVisible = false;
                        listMerge.IsVisible = true;
                        listHouse.IsVisible = false;
                        DataSelectAll.IsVisible = false;
                        MergeSelectAll.IsVisible = true;
                        HouseSelectAll.IsVisible = false;
                        break;
                    case 2:
                        listDevice.IsVisible = false;
                        listMerge.IsVisible = false;
                        listHouse.IsVisible = true;
                        DataSelectAll.IsVisible = false;
                        MergeSelectAll.IsVisible = false;
                        HouseSelectAll.IsVisible = true;
                        break;
                }
                // Stored before the refresh so that RefreshPage and the later send handlers act on
                // the list now shown.
                ViewModel.SelectedTabIndex = index;
                RefreshPage();
            };
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // When Wi-Fi is among the active profiles, the network name entry is filled with the
            // current SSID; this also runs when the page reappears after SelectWifiPage is closed.
            var profile = Connectivity.ConnectionProfiles;
            if (profile.Contains(ConnectionProfile.WiFi))
            {
                UsernameEntry.Text = DependencyService.Get<IWifi>().SSID();
            }
            RefreshPage();
        }

        /// <summary>
        /// Reloads the visible tab only once its stored next-refresh time has passed, so switching
        /// tabs back and forth does not reload on every switch.
        /// </summary>
        private void RefreshPage()
        {
            bool isRefresh = false;
            switch (ViewModel.SelectedTabIndex)
            {
                case 0:
                    // If no time is stored, the fallback reads the clock again, and that reading
                    // is never earlier than the left side, so the comparison is false and no
                    // refresh happens.
                    isRefresh = DateTime.Now > (ViewModel?.NextRefreshTime0 ?? DateTime.Now);
                    break;
                case 1:
                    isRefresh = DateTime.Now > (ViewModel?.NextRefreshTime1 ?? DateTime.Now);
                    break;
                case 2:
                    isRefresh = DateTime.Now > (ViewModel?.NextRefreshTime2 ?? DateTime.Now);
                    break;
            }
            if (isRefresh)
                ViewModel.RefreshCommand.Execute(null);
        }

        /// <summary>
        /// Delegates to the view model, which decides which list is affected.
        /// </summary>
        private void SelectAll_Tapped(object sender, EventArgs e)
        {
            ViewModel.SelectAllCommand();
        }
        /// <summary>
        /// Opens the server-side credential popup only when the current tab's list has at least one
        /// checked entry; an empty list returns silently, while a list with nothing checked shows a
        /// toast.
        /// </summary>
        private async void SetNetworkConfig_Clicked(object sender, EventArgs e)
        {
            switch (ViewModel.SelectedTabIndex)
            {
                case 0:
                    if (ViewModel.DataList.Count == 0)
                        return;
                    if (ViewModel.DataList.Where(d => d.IsCheck).ToList().Count == 0)
                    {
                        ViewModel.Toast(AppResources.Language_PleaseSelectDevice);
                        return;
                    }
                    break;
                case 1:
                    if (ViewModel.MergeList.Count == 0)
                        return;
                    if (ViewModel.MergeList.Where(d => d.IsCheck).ToList().Count == 0)
                    {
                        ViewModel.Toast(AppResources.Language_PleaseSelectDevice);
                        return;
                    }
                    break;
                case 2:
                    if (ViewModel.HouseList.Count == 0)
                        return;
                    if (ViewModel.HouseList.Where(d => d.IsCheck).ToList().Count == 0)
                    {
                        ViewModel.Toast(AppResources.Language_PleaseSelectDevice);
                        return;
                    }
                    break;

            }
            // SelectNetwork is handed to the popup as the callback that receives the entered SSID
            // and password.
            SetNetworkConfigEditPage page = new SetNetworkConfigEditPage(SelectNetwork);
            await PopupNavigation.Instance.PushAsync(page);
        }
        /// <summary>
        /// Callback from the edit popup; a null SSID or password means nothing is sent.
        /// </summary>
        private async void SelectNetwork(string ssid, string pwd)
        {
            if (ssid != null && pwd != null)
            {
                wsConnect.Instance.ConnectionWS(false);
                // For the device tab the checked ids are used directly; for walls and clusters the
                // checked group ids are resolved through the view model to the ids of their member
                // devices.
                List<int> devList = new List<int>();
                switch (ViewModel.SelectedTabIndex)
                {
                    case 0:
                        if (ViewModel.DataList.Count == 0)
                            return;
                        //已选择的设备
                        ViewModel.DataList.Where(d => d.IsCheck).ForEach(item =>
                        {
                            devList.Add(item.id);
                        });
                        break;
                    case 1:
                        if (ViewModel.MergeList.Count == 0)
                            return;
                        //已选择的电视墙
                        List<int> mergeList = new List<int>();
                        ViewModel.MergeList.Where(d => d.IsCheck).ForEach(item =>
                        {
                            mergeList.Add(item.id);
                        });
                        //获取选中的电视墙的设备id
                        if (mergeList.Count > 0)
                        {
                            devList.AddRange(await ViewModel.GetMergeDevList(mergeList));
                        }
                        break;
                    case 2:
                        if (ViewModel.HouseList.Count == 0)
                            return;
                        //已选择的机房
                        List<int> houseList = new List<int>();
                        ViewModel.HouseList.Where(d => d.IsCheck).ForEach(item =>
                        {
                            houseList.Add(item.id);
                        });
                        //获取选中机房的设备id
                        if (houseList.Count > 0)
                        {
                            devList.AddRange(await ViewModel.GetHouseDevList(houseList));
                        }
                        break;
                }
                try
                {
                    // A single request carries the whole device list, so this counter can only
                    // reach 0 or 1; any exception is swallowed without a message.
                    int wsResultFailed = 0;
                    if (devList.Count > 0)
                        if (!await wsOperation.Ws_WIFI(UserSession.id.ObjToInt(), 0, devList, ssid, pwd))
                            wsResultFailed++;
                    if (wsResultFailed > 0)
                        ViewModel.Toast(AppResources.Languaue_SendInstructionFailed);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Same selection checks as the server route, then opens the local credential popup by
        /// setting IsPopup, but only when the phone is on Wi-Fi; otherwise it routes to
        /// SelectWifiPage. Platforms other than Android and iOS do nothing.
        /// </summary>
        private async void SmartLink_Clicked(object sender, EventArgs e)
        {
            switch (ViewModel.SelectedTabIndex)
            {
                case 0:
                    if (ViewModel.DataList.Count == 0)
                        return;
                    if (ViewModel.DataList.Where(d => d.IsCheck).ToList().Count == 0)
                    {
                        ViewModel.Toast(AppResources.Language_PleaseSelectDevice);
                        return;
                    }
                    break;
                case 1:
                    if (ViewModel.MergeList.Count == 0)
                        return;
                    if (ViewModel.MergeList.Where(d => d.IsCheck).ToList().Count == 0)
                    {
                        ViewModel.Toast(AppResources.Language_PleaseSelectDevice);
                        return;
                    }
                    break;
                case 2:
                    if (ViewModel.HouseList.Count == 0)
                        return;
                    if (ViewModel.HouseList.Where(d => d.IsCheck).ToList().Count == 0)
                    {
                        ViewModel.Toast(AppResources.Language_PleaseSelectDevice);
                        return;
                    }
                    break;
            }
            if (Device.RuntimePlatform == "Android")
            {
                // On Android, location permission is checked and requested if missing, and the
                // popup opens only when it ends up granted.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);
                    status = results[Plugin.Permissions.Abstractions.Permission.Location];
                }
                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    try
                    {
                        var profile = Connectivity.ConnectionProfiles;
                        if (profile.Contains(ConnectionProfile.WiFi))
                        {
                            // The password is cleared each time the popup opens, while the SSID
                            // entry keeps the value filled in by OnAppearing.
                            PasswordEntry.Text = "";
                            ViewModel.IsPopup = true;
                        }
                        else
                        {
                            ViewModel.Toast("请连接Wifi");
                            await NavigationHelper.PushAsync(Navigation, new SelectWifiPage(), false);
                        }
                    }
                    catch (Exception)
                    {

                    }

                }
                else
                {
                    // A denial shows a toast and opens the app settings so the user can grant the
                    // permission by hand.
                    Device.BeginInvokeOnMainThread(() => {
                        ViewModel.Toast(AppResources.Language_PermissionsDenied);
                        CrossPermissions.Current.OpenAppSettings();
                    });
                }
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                var profile = Connectivity.ConnectionProfiles;
                if (profile.Contains(ConnectionProfile.WiFi))
                {
                    PasswordEntry.Text = "";
                    ViewModel.IsPopup = true;
                }
                else
                {
                    ViewModel.Toast("请连接Wifi");
                    await NavigationHelper.PushAsync(Navigation, new SelectWifiPage(), false);
                }
            }
        }
        /// <summary>
        /// Validates the entered credentials, collects the target devices, then starts a timed
        /// broadcast whose outcome the UDP replies decide.
        /// </summary>
        private async void OnConfirm_Clicked(object sender, EventArgs e)
        {
            var ssid = UsernameEntry.Text;
            var pwd = PasswordEntry.Text;
            string ssidPattern = string.Empty;
            // The SSID must be one or more letters, digits, underscores or hyphens: "Office_2G"
            // passes, while "My WiFi" fails on the space.
            ssidPattern = @"^[0-9a-zA-Z_-]{1,}$";

            if (ssid.IsNullOrEmpty() || pwd.IsNullOrEmpty())
            {
                ViewModel.Toast(AppResources.Language_NetworkNameOrWIFIPasswordCannotBeEmpty);
                return;
            }
            if (!Regex.IsMatch(ssid, ssidPattern))
            {
                ViewModel.Toast(AppResources.Language_henchang123);
                return;
            }
            string pwdPattern = string.Empty;
            // The password must start with a letter or digit and be followed by at least one
            // character that is neither '/' nor in U+FF00–U+FFFF, so "a1" passes and "a" (too
            // short) or "a/b" fails.
            pwdPattern = @"^[a-zA-Z0-9][^//\uFF00-\uFFFF]+$";
            if (!Regex.IsMatch(pwd, pwdPattern))
            {
                ViewModel.Toast(AppResources.Language_henchanga);
                return;
            }
            await wsConnect.Instance.ConnectionWS(false);
            // Cleared before collection so devices from an earlier run are not targeted again.
            CooeeSendDevList.Clear();
            switch (ViewModel.SelectedTabIndex)
            {
                case 0:
                    if (ViewModel.DataList.Count == 0)
                        return;
                    //已选择的设备
                    ViewModel.DataList.Where(d => d.IsCheck).ForEach(item =>
                    {
                        // For the device tab the device's udid is sent, unlike the numeric id used
                        // by the server route.
                        CooeeSendDevList.Add(item.udid);
                    });
                    break;
                case 1:
                    if (ViewModel.MergeList.Count == 0)
                        return;
                    //已选择的电视墙
                    List<int> mergeList = new List<int>();
                    ViewModel.MergeList.Where(d => d.IsCheck).ForEach(item =>
                    {
                        mergeList.Add(item.id);
                    });
                    //获取选中的电视墙的设备
                    if (mergeList.Count > 0)
                    {
                        try
                        {
                            CooeeSendDevList.AddRange(await ViewModel.GetMergeDevMacList(mergeList));
                        }
                        catch (Exception)
                        {
                        }
                        //以下两种情况是没有数据的，跳过就行了
                        //System.ArgumentNullException，
                        //System.Net.WebException
                    }
                    break;

                case 2:
                    if (ViewModel.HouseList.Count == 0)
                        return;
                    //已选择的机房
                    List<int> houseList = new List<int>();
                    ViewModel.HouseList.Where(d => d.IsCheck).ForEach(item =>
                    {
                        houseList.Add(item.id);
                    });
                    //获取选中机房的设备
                    if (houseList.Count > 0)
                    {
                        try
                        {
                            CooeeSendDevList.AddRange(await ViewModel.GetHouseDevMacList(houseList));
                        }
                        catch (Exception)
                        {
                        }
                        //以下两种情况是没有数据的，跳过就行了
                        //System.ArgumentNullException，
                        //System.Net.WebException
                    }
                    break;
            }
            // An empty target list leaves the popup open and starts no broadcast.
            if (CooeeSendDevList.Count > 0)
            {
                // Both counters are reset before the listener starts, so replies are counted
                // against this run only.
                CooeeSendCount = 0;
                CooeeSendReceivedList.Clear();
                UserDialogs.Instance.ShowLoading("配置中");
                //获取ip
                int ip = DependencyService.Get<IWifi>().GetIP();
                // Listening starts before the first broadcast so that early replies are not lost.
                UDPReceived();
                ViewModel.IsPopup = false;
                // Traced per callback: with CooeeSendCount 0, 1 and 2 the credentials go to every
                // target; 3, 4 and 5 only wait for replies; at 6 the timer stops and the result is
                // reported. A run is ended earlier by the UDP handler once every target has
                // replied.
                CooeeTimer = new Timer(TimeSpan.FromSeconds(2), () =>
                {
                    if (CooeeSendCount < 3)
                    {
                        foreach (var item in CooeeSendDevList)
                        {
                            //使用 UDP 设置 WiFi
                            //ssid    string  当前 Wifi 名称
                            //pwd     string  当前 Wifi 密码
                            //ip      int     当前设备 IP
                            //devId   string  设备 ID
                            //index   int     发送次数   建议：发送次数尽量多些，"8"次以上比较好，如果是单向局域网,发送个0 立即停止发送
                            DependencyService.Get<ICooee>().Send(ssid, pwd, ip, item, 8);
                        }
                    }
                    else if (CooeeSendCount > 5)
                    {
                        CooeeTimer.Stop();
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            UserDialogs.Instance.HideLoading();
                            // With 3 targets and 2 replies the first check shows success; with no
                            // replies a dialog offers the Wi-Fi picker, and the accept button
                            // returns true and opens it.
                            if (CooeeSendReceivedList.Count != 0)
                            {
                                if (CooeeSendReceivedList.Count < CooeeSendDevList.Count)
                                {
                                    ViewModel.Toast("配置成功");
                                }
                            }
                            else
                            {
                                var isConfig = await Application.Current?.MainPage.DisplayAlert("设备连接失败,可能出现已下问题",
                                        $"1.WiFi密码错误\n2.设备距离太远\n3.设备不支持网络连接，请使用热点方式连接",
                                        "配置热点",
                                        "确定");
                                if (isConfig)
                                {
                                    DependencyService.Get<IWifi>().PickWiFi();
                                }
                            }
                            if (CooeeSendReceivedList.Count == CooeeSendDevList.Count)
                            {
                                ViewModel.Toast("配置成功");
                            }
                        });
                        CooeeTimer.Stop();
                    }
                    CooeeSendCount++;
                });
                CooeeTimer.Start();
            }
        }
        /// <summary>
        /// Replaces the listening receiver: the new one is stored and subscribed first, then the
        /// previous one is stopped before the new one starts listening, so the two are never
        /// listening on the port together.
        /// </summary>
        public async void UDPReceived()
        {
            int cooeeUDPport = 1096;//1024 -49151  Recommend Port: 1096
            var previousReceiver = CooeeUdpReceiver;
            UdpSocketReceiver udpReceiver = new Sockets.Plugin.UdpSocketReceiver();
            CooeeUdpReceiver = udpReceiver;
            udpReceiver.MessageReceived += (object sender, Sockets.Plugin.Abstractions.UdpSocketMessageReceivedEventArgs args) =>
            {
                // Replies are handled on the main thread, which keeps the list updates in order
                // and allows the dialog and toast calls.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var str = System.Text.Encoding.UTF8.GetString(args.ByteData, 0, args.ByteData.Length);
                    CooeeSendReceivedList.Add(str);
                    // Equality with the target count ends the run at once; the timer's finishing
                    // branch then never runs for this broadcast.
                    if (CooeeSendReceivedList.Count == CooeeSendDevList.Count)
                    {
                        CooeeTimer.Stop();
                        UserDialogs.Instance.HideLoading();
                        ViewModel.Toast("配置成功");
                    }
                });
            };
            if (previousReceiver != null)
                await previousReceiver.StopListeningAsync();
            await udpReceiver.StartListeningAsync(cooeeUDPport);
        }
        private async void ChangeWifi_Clicked(object sender, EventArgs e)
        {
            await NavigationHelper.PushAsync(Navigation, new SelectWifiPage(), false);
        }
        private void ClosePopup_Tapped(object sender, EventArgs e)
        {
            ViewModel.IsPopup = false;
        }
        /// <summary>
        /// Returning true consumes the back press, so the first press closes the popup and only a
        /// second one leaves the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (ViewModel.IsPopup)
            {
                ViewModel.IsPopup = false;
                return true;
            }
            return base.OnBackButtonPressed();
        }
        /// <summary>
        /// Looks the tapped item up by id in the bound list and toggles its checkbox; if several
        /// entries share an id, only the first is toggled.
        /// </summary>
        private void DataList_Tapped(object sender, EventArgs e)
        {
            var g = e as TappedEventArgs;
            var model = g.Parameter as reDevsApiModel;
            if (StringHelper.IsNotNullOrEmpty(model))
            {
                var data = ViewModel.DataList.FirstOrDefault(d => d.id == model.id);
                if (StringHelper.IsNotNullOrEmpty(data))
                {
                    data.IsCheck = !data.IsCheck;
                }
            }
        }

        /// <summary>
        /// Same id-based toggle as DataList_Tapped, applied to the wall list.
        /// </summary>
        private void MergeList_Tapped(object sender, EventArgs e)
        {
            var g = e as TappedEventArgs;
            var model = g.Parameter as reMergeApiModel;
            if (StringHelper.IsNotNullOrEmpty(model))
            {
                var data = ViewModel.MergeList.FirstOrDefault(d => d.id == model.id);
                if (StringHelper.IsNotNullOrEmpty(data))
                {
                    data.IsCheck = !data.IsCheck;
                }
            }
        }

        /// <summary>
        /// Same id-based toggle, applied to the cluster list.
        /// </summary>
        private void HouseList_Tapped(object sender, EventArgs e)
        {
            var g = e as TappedEventArgs;
            var model = g.Parameter as reHouseBaseApiModel;
            if (StringHelper.IsNotNullOrEmpty(model))
            {
                var data = ViewModel.HouseList.FirstOrDefault(d => d.id == model.id);
                if (StringHelper.IsNotNullOrEmpty(data))
                {
                    data.IsCheck = !data.IsCheck;
                }
            }
        }
    }
}
