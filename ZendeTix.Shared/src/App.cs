/*
 * Wires the app's startup: it subscribes handlers for login, logout, session-limit, device-state,
 * Wi-Fi scan and share/feedback messages, builds the four home tabs, restores a saved iOS session
 * and then runs the startup checks in sequence. The handlers reach view models in two ways. Some
 * index into homeTabbedPage.Children. Others look at the current page of the NavigationPage in
 * MainPage and only act when it is the page they update. Crash reports use a per-message
 * properties dictionary. Entries are added along the way, so a report shows how far the handler
 * got.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZendeTix.Core;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Interface;
using ZendeTix.Core.Model;
using ZendeTix.Core.Util;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Helpers.Settings;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.Util;
using ZendeTix.Shared.ViewModel;
using FormsToolkit;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;
using Newtonsoft.Json;
using Sockets.Plugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared
{
    public partial class App : Application
    {
        /// <summary>
        /// Because the method is async void, everything before the first await runs at once, so all
        /// subscriptions and tabs exist when OnStart first returns. The code after each await then
        /// continues later, without the caller waiting for it. Subscriptions are made before the
        /// tabs are added, so a handler firing early finds no children. The Children[n] indexer
        /// then throws, and the handler's catch reports the error.
        /// </summary>
        protected override async void OnStart()
        {
            // Resets the three tab view models when a Logout message arrives. This handler is also
            // reached from the AuthenticationLimitation handler below, which sends Logout after
            // clearing token, database and session.
            MessagingService.Current.Subscribe("Logout", e =>
            {
                Dictionary<string, string> properties = new Dictionary<string, string>{
                    { "Subscriber", "MessagingService"},
                    { "Message", "Logout"}
                };

                try
                {
                    // Index 0 is HomePage, 1 is ControlListPage and 2 is DeviceListPage, matching
                    // the order the tabs are added further down. If that order changes, the "as"
                    // casts yield null and the reset is silently skipped for the moved tab.
                    HomePageViewModel viewModel1 = homeTabbedPage?.Children[0]?.BindingContext as HomePageViewModel;
                    if (StringHelper.IsNotNullOrEmpty(viewModel1))
                    {
                        viewModel1.OnLine = 0;
                        viewModel1.OnLineColor = "Gray";
                        viewModel1.DevSum = 0;
                        viewModel1.DeviceList?.Clear();
                    }

                    ControlListViewModel viewModel2 = homeTabbedPage?.Children[1]?.BindingContext as ControlListViewModel;
                    if (StringHelper.IsNotNullOrEmpty(viewModel2))
                    {
                        viewModel2.DataList?.Clear();
                        viewModel2.MergeList?.Clear();
                        viewModel2.HouseList?.Clear();
                    }

                    DeviceListViewModel viewModel3 = homeTabbedPage?.Children[2]?.BindingContext as DeviceListViewModel;
                    if (StringHelper.IsNotNullOrEmpty(viewModel3))
                    {
                        viewModel3.DataList?.Clear();
                        viewModel3.MergeList?.Clear();
                        viewModel3.HouseList?.Clear();
                    }
                }
                catch (System.Exception ex)
                {
                    Crashes.TrackError(ex, properties);
                }
            });

            // On login, the home view model refreshes first. The login info is then stored,
            // OnResume runs again, and finally the WebSocket connection is opened.
            MessagingService.Current.Subscribe<Login>("Login", async (e, loginInfo) =>
            {
                Dictionary<string, string> properties = new Dictionary<string, string>{
                    { "Subscriber", "MessagingService"},
                    { "Message", "Login"}
                };

                try
                {
                    HomePageViewModel viewModel = homeTabbedPage?.Children[0]?.BindingContext as HomePageViewModel;
                    if (StringHelper.IsNotNullOrEmpty(viewModel))
                    {
                        // Recorded before Execute, so a crash report shows that the refresh
                        // command was reached.
                        properties.Add("HomePageViewModel", "RefreshCommand");
                        viewModel.RefreshCommand.Execute(null);
                    }

                    SetLoginInfo(loginInfo);

                    OnResume();

                    // Awaited last, after the login info is stored, so the connection starts once
                    // the session data is in place. A failure is caught below and reported with
                    // the properties collected so far.
                    await wsConnect.Instance.ConnectionWS(true);
                }
                catch (System.Exception ex)
                {
                    Crashes.TrackError(ex, properties);
                }
            });

            // The whole sign-out sequence is marshalled to the main thread, because it ends with a
            // navigation push. Nothing happens unless MainPage is a NavigationPage.
            MessagingService.Current.Subscribe("AuthenticationLimitation", e =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (!(Xamarin.Forms.Application.Current?.MainPage is NavigationPage bPage))
                        return;

                    UserInfo userInfo = new UserInfo();
                    Login login = userInfo.GetLoginInfo();
                    //判断不是空
                    if (StringHelper.IsNotNullOrEmpty(login))
                    {
                        // A stored login with AutoLogin false makes the iOS branch at the end of
                        // OnStart push LoginPage instead of restoring the session. The flag is
                        // written before Delete is called.
                        login.AutoLogin = false;
                        userInfo.SetLoginInfo(login);
                        userInfo.Delete();
                    }

                    //清空Token
                    ApiTokenSettings.UpdateApiToken(null);
                    //清空本地DB数据
                    BaseDB.ClearData();
                    //清空缓存用户信息
                    UserSession.Clear();
                    //关闭WebSocket
                    wsConnect.Instance.CloseWS();
                    //通知退出登录
                    MessagingService.Current.SendMessage("Logout");

                    // Prevents stacking a second LoginPage when the user is already on it.
                    if (!(bPage.CurrentPage is LoginPage))
                    {
                        await Navigation.PushAsync(new LoginPage(), false);
                    }
                });
            });

            MessagingService.Current.Subscribe("WebSocketState", e =>
            {
                Dictionary<string, string> properties = new Dictionary<string, string>{
                    { "Subscriber", "MessagingService"},
                    { "Message", "WebSocketState"}
                };

                try
                {
                    HomePageViewModel viewModel = homeTabbedPage?.Children[0]?.BindingContext as HomePageViewModel;
                    if (StringHelper.IsNotNullOrEmpty(viewModel))
                    {
                        // A state of 1 gives the green online colour. Any other value turns it
                        // grey and runs the device pass below.
                        if (_ws.GetWebSocketState() == 1)
                        {
                            viewModel.OnLineColor = "#02c158";
                        }
                        else
                        {
                            viewModel.OnLineColor = "Gray";
                            if (StringHelper.IsNotNullOrEmpty(BaseDB.devList))
                            {
                                // ToList takes a snapshot of the devices whose State is set and
                                // reports IsOnline. Anything BaseDB.UpdataDevStats changes in
                                // BaseDB.devList during the loop does not disturb the iteration.
                                List<reDevsApiModel> devList = BaseDB.devList.Where(d => StringHelper.IsNotNullOrEmpty(d.State) && d.State.IsOnline).ToList();
                                if (StringHelper.IsNotNullOrEmpty(devList) && devList.Count > 0)
                                {
                                    for (int i = 0; i < devList.Count; i++)
                                    {
                                        var dev = devList[i];
                                        // Each online device gets a new DevStateModel carrying
                                        // only its id, Type 0 and IsReceive false. That model is
                                        // written to the local DB first and then pushed to the
                                        // views through the same UpdataDevStats path the DevStats
                                        // message uses.
                                        DevStateModel devState = new DevStateModel
                                        {
                                            id = dev.id,
                                            Type = 0,
                                            IsReceive = false
                                        };

                                        BaseDB.UpdataDevStats(devState);

                                        // Null is passed for the crash properties here, whereas
                                        // the DevStats handler passes its own dictionary with the
                                        // device id.
                                        UpdataDevStats(devState, null);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Crashes.TrackError(ex, properties);
                }
            });

            MessagingService.Current.Subscribe<DevStateModel>("DevStats", (e, devState) =>
            {
                // The device id goes into the properties, so a crash reported from UpdataDevStats
                // can be tied to a device.
                Dictionary<string, string> properties = new Dictionary<string, string>{
                    { "Subscriber", "wsConnect"},
                    { "Message", "DevStats"},
                    { "Id", devState.id.ToString()}
                };

                UpdataDevStats(devState, properties);
            });

            MessagingService.Current.Subscribe<DevStateModel>("DevStatsControl", (e, devState) =>
            {
                Dictionary<string, string> properties = new Dictionary<string, string>{
                    { "Subscriber", "wsConnect"},
                    { "Message", "DevStatsControl"},
                    { "Id", devState.id.ToString()}
                };

                try
                {
                    if (!(Xamarin.Forms.Application.Current?.MainPage is NavigationPage bPage))
                        return;
                    // Only the details page currently on top is updated. The model's id must also
                    // equal devState.id, so a state for another device leaves the open page
                    // untouched.
                    if (bPage.CurrentPage is ControlDeviceDetailsPage)
                    {
                        properties?.Add("ControlDeviceEditPage", "IsNotNullOrEmpty");

                        ControlDeviceDetailsViewModel viewModel = bPage.CurrentPage.BindingContext as ControlDeviceDetailsViewModel;
                        if (StringHelper.IsNotNullOrEmpty(viewModel))
                        {
                            if (StringHelper.IsNotNullOrEmpty(viewModel.DataModel) && viewModel.DataModel.id == devState.id)
                            {
                                viewModel.DataModel.State = devState;
                                // A MemoryFull of 1 shows the bracketed space warning. Any other
                                // value clears the text.
                                if (devState.MemoryFull == 1)
                                {
                                    viewModel.MemoryFull = $@"({AppResources.Language_InsufficientDeviceSpace})";
                                }
                                else
                                {
                                    viewModel.MemoryFull = "";
                                }
                                if (devState.IsOnline)
                                {
                                    viewModel.OnOffEnabled = true;
                                    viewModel.DayNightEnabled = true;
                                }
                                else
                                {
                                    viewModel.OnOffEnabled = false;
                                    viewModel.DayNightEnabled = false;
                                }
                                viewModel.Switch = devState.Open;
                                // Only the Light and Dark values change the selection. For
                                // example, when Brightness equals (int)eBrightness.Light, DayNight
                                // becomes the DayAndNight entry whose ID has that value, or null
                                // if none has it. Any other Brightness leaves DayNight as it was.
                                if (devState.Brightness == (int)eBrightness.Light || devState.Brightness == (int)eBrightness.Dark)
                                    viewModel.DayNight = viewModel.DayAndNight.FirstOrDefault(x => x.ID == devState.Brightness);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Crashes.TrackError(ex, properties);
                }
            });

            // These three handlers forward straight to the matching refresh methods. The
            // merge-list handler also passes its bool argument through.
            MessagingService.Current.Subscribe("RefreshDevList", e =>
            {
                RefreshDevList();
            });

            MessagingService.Current.Subscribe<bool>("RefreshMergeList", (e, isRefresh) =>
            {
                RefreshMergeList(isRefresh);
            });

            MessagingService.Current.Subscribe("RefreshHouseList", e =>
            {
                RefreshHouseList();
            });

            MessagingService.Current.Subscribe<List<WifiScanResult>>("RefreshWifiList", (e, wifiList) =>
            {
                if (!(Xamarin.Forms.Application.Current?.MainPage is NavigationPage bPage))
                    return;
                if (bPage.CurrentPage is SelectWifiPage)
                {
                    SelectWifiViewModel viewModel = bPage.CurrentPage.BindingContext as SelectWifiViewModel;
                    if (StringHelper.IsNotNullOrEmpty(viewModel))
                    {
                        // Sorts the new scan by Level, highest first. Levels 30, 80 and 50 become
                        // 80, 50, 30. ToList builds a new list, so the Remove and Insert below
                        // change that copy rather than the list that was sent.
                        wifiList = wifiList.OrderByDescending(w => w.Level).ToList();
                        WifiScanResult connecWifi = viewModel.WifiList.FirstOrDefault(w => StringHelper.IsNotNullOrEmpty(w.State));
                        if (StringHelper.IsNotNullOrEmpty(connecWifi))
                        {
                            // The entry in the old list with a non-empty State is treated as the
                            // connected network. Its match in the new scan (same Ssid and BSsid)
                            // takes over that State and colour and moves to index 0, ahead of
                            // stronger signals.
                            var tmpWifi = wifiList.FirstOrDefault(w => w.Ssid == connecWifi.Ssid && w.BSsid == connecWifi.BSsid);
                            if (StringHelper.IsNotNullOrEmpty(tmpWifi))
                            {
                                wifiList.Remove(tmpWifi);
                                tmpWifi.State = connecWifi.State;
                                tmpWifi.StateColor = connecWifi.StateColor;
                                wifiList.Insert(0, tmpWifi);
                            }
                        }

                        // The bound collection is cleared and refilled, so the page shows exactly
                        // the new scan. Entries missing from it disappear.
                        if (viewModel.WifiList.Count > 0)
                        {
                            viewModel.WifiList.Clear();
                        }
                        viewModel.WifiList.AddRange(wifiList);
                    }
                }
            });

            MessagingService.Current.Subscribe<WifiScanResult>("RefreshWifi", (e, wifi) =>
            {
                if (!(Xamarin.Forms.Application.Current?.MainPage is NavigationPage bPage))
                    return;
                if (bPage.CurrentPage is SelectWifiPage)
                {
                    SelectWifiViewModel viewModel = bPage.CurrentPage.BindingContext as SelectWifiViewModel;
                    if (StringHelper.IsNotNullOrEmpty(viewModel))
                    {
                        // A non-null wifi carries a new connection state. Three cases follow. If
                        // nothing is flagged yet, the matching entry gets the state and moves to
                        // the top. If the flagged entry is the same network, it is updated in
                        // place. Otherwise the old flag is cleared and the new network moves to
                        // the top.
                        if (StringHelper.IsNotNullOrEmpty(wifi))
                        {
                            //获取显示连接状态的wifi
                            WifiScanResult csWifi = viewModel.WifiList.FirstOrDefault(w => StringHelper.IsNotNullOrEmpty(w.State));
                            //当前连接状态的wifi为空
                            if (StringHelper.IsNullOrEmpty(csWifi))
                            {
                                //获取与此次连接的wifi
                                var wifiResult = viewModel.WifiList.FirstOrDefault(w => w.BSsid == wifi.BSsid && w.Ssid == wifi.Ssid);
                                //获取此次连接的wifi
                                if (StringHelper.IsNotNullOrEmpty(wifiResult))
                                {
                                    viewModel.WifiList.Remove(wifiResult);
                                    wifiResult.State = wifi.State;
                                    wifiResult.StateColor = wifi.StateColor;
                                    viewModel.WifiList.Insert(0, wifiResult);
                                }
                            }
                            else
                            {
                                //当前在连接
                                if (csWifi.BSsid == wifi.BSsid && csWifi.Ssid == wifi.Ssid)
                                {
                                    csWifi.State = wifi.State;
                                    csWifi.StateColor = wifi.StateColor;
                                }
                                else
                                {
                                    // The previous network is reset to an empty State with the
                                    // default text colour before the new one is marked. Only one
                                    // entry then carries a State for later lookups.
                                    csWifi.State = "";
                                    csWifi.StateColor = "#2c2c2c";
                                    var wifiResult = viewModel.WifiList.FirstOrDefault(w => w.BSsid == wifi.BSsid && w.Ssid == wifi.Ssid);
                                    if (StringHelper.IsNotNullOrEmpty(wifiResult))
                                    {
                                        viewModel.WifiList.Remove(wifiResult);
                                        wifiResult.State = wifi.State;
                                        wifiResult.StateColor = wifi.StateColor;
                                        viewModel.WifiList.Insert(0, wifiResult);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A null wifi means no connection. The first flagged entry loses its
                            // State and gets the default colour but keeps its position.
                            var connecWifi = viewModel.WifiList.FirstOrDefault(w => StringHelper.IsNotNullOrEmpty(w.State));
                            if (StringHelper.IsNotNullOrEmpty(connecWifi))
                            {
                                connecWifi.State = "";
                                connecWifi.StateColor = "#2c2c2c";
                            }
                        }
                    }
                }
            });

            // MessagingCenter matches subscriptions by sender type. These two "DeleteUserShares"
            // subscriptions are therefore separate, and each fires only when that view model type
            // sends the message.
            MessagingCenter.Subscribe<MySharingAccountViewModel>(this, "DeleteUserShares", model =>
            {
                Dictionary<string, string> properties = new Dictionary<string, string>{
                    { "Subscriber", "MySharingAccountViewModel"},
                    { "Message", "DeleteUserShares"}
                };
                DeleteUserShares(properties);
            });
            MessagingCenter.Subscribe<SharedAccountViewModel>(this, "DeleteUserShares", model =>
            {
                Dictionary<string, string> properties = new Dictionary<string, string>{
                    { "Subscriber", "SharedAccountViewModel"},
                    { "Message", "DeleteUserShares"}
                };
                DeleteUserShares(null);
            });

            MessagingCenter.Subscribe<wsConnect, wsMessage_Feedback>(this, "SetWIFI", (model, feedback) =>
            {
                Dictionary<string, string> properties = new Dictionary<string, string>{
                    { "Subscriber", "wsConnect"},
                    { "Message", "SetWIFI"},
                    { "Feedback", feedback.CMD.ToString()}
                };

                try
                {
                    if (!(Xamarin.Forms.Application.Current?.MainPage is NavigationPage bPage))
                        return;
                    if (bPage.CurrentPage is SetNetworkConfigListPage)
                    {
                        SetNetworkConfigListViewModel viewModel = bPage.CurrentPage.BindingContext as SetNetworkConfigListViewModel;

                        // The try block covers only the page check and the scheduling. The body
                        // below runs later on the main thread, outside this try.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Removing the device's entry from TimeOutDictionary marks its
                            // feedback as received before the counts are updated.
                            if (TimeOutDictionary.ContainsKey(feedback.head.sourceid))
                            {
                                TimeOutDictionary.Remove(feedback.head.sourceid);
                            }
                            if (feedback.Stats == 1)
                            {
                                viewModel.SuccessfulCount++;
                                ToastHelper.Current.Send($@"{SharedUtil.MACToString(feedback.head.sourceid)}: {AppResources.Language_Success}");
                            }
                            else
                            {
                                viewModel.FailedCount++;
                                ToastHelper.Current.Send($@"{SharedUtil.MACToString(feedback.head.sourceid)}: {AppResources.Language_Fail}");
                            }

                            // Take(1) removes at most one pending entry per feedback, even if
                            // several share the same sourceid.
                            var devList = viewModel.SetWIFIDevList.Where(d => d.head.sourceid == feedback.head.sourceid).Take(1).ToList();
                            if (StringHelper.IsNotNullOrEmpty(devList))
                            {
                                viewModel.SetWIFIDevList.Remove(devList[0]);
                            }

                            // IsTimeOut becomes true once every device is accounted for. For
                            // example, with TotalCount 5, CompleteCount 5 and no timeouts, it is
                            // true. With CompleteCount 3 and TimeoutCount 2, it is true. With
                            // CompleteCount 3 and TimeoutCount 1, it is false.
                            if (viewModel.TimeoutCount == 0 && viewModel.CompleteCount == viewModel.TotalCount)
                            {
                                viewModel.IsTimeOut = true;
                            }
                            else if (viewModel.TimeoutCount > 0 && viewModel.CompleteCount + viewModel.TimeoutCount == viewModel.TotalCount)
                            {
                                viewModel.IsTimeOut = true;
                            }
                            else
                            {
                                viewModel.IsTimeOut = false;
                            }
                        });
                    }
                }
                catch (System.Exception ex)
                {
                    Crashes.TrackError(ex, properties);
                }
            });

            MessagingCenter.Subscribe<wsConnect, wsMessage_Feedback>(this, "FileModify", (model, feedback) =>
            {
                Dictionary<string, string> properties = new Dictionary<string, string>{
                    { "Subscriber", "wsConnect"},
                    { "Message", "FileModify"},
                    { "Feedback", feedback.CMD.ToString()}
                };

                try
                {
                    if (!(Xamarin.Forms.Application.Current?.MainPage is NavigationPage bPage))
                        return;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Comparing FirstOrDefault to zero works as a membership test. A sourceid
                        // of 0 equals the default and so is treated as absent. The id is removed
                        // before the toast, so a repeated feedback for a single pending entry
                        // shows no second toast.
                        if (FileModifyWSList.FirstOrDefault(f => f == feedback.head.sourceid) > 0)
                        {
                            FileModifyWSList.Remove(feedback.head.sourceid);
                            if (feedback.Stats == 1)
                            {
                                DependencyService.Get<IToast>().Send($@"{AppResources.Language_FileModifiedSuccessfully}");
                            }
                            else
                            {
                                DependencyService.Get<IToast>().Send($@"{AppResources.Language_FileModificationFailed}");
                            }
                        }
                    });
                }
                catch (System.Exception ex)
                {
                    Crashes.TrackError(ex, properties);
                }
            });

            // The tabs must be added in this order, because the message handlers above read
            // Children[0], [1] and [2] as the home, control-list and device-list view models.
            if(StringHelper.IsNotNullOrEmpty(homeTabbedPage))
            {
                // *** Tabs creation ***
                HomePage homePage = new HomePage();
                ControlListPage controlListPage = new ControlListPage();
                DeviceListPage deviceListPage = new DeviceListPage();
                MyPage myPage = new MyPage();

                homeTabbedPage.Children.Add(homePage);
                homeTabbedPage.Children.Add(controlListPage);
                homeTabbedPage.Children.Add(deviceListPage);
                homeTabbedPage.Children.Add(myPage);

                // On each tab change, the page that was selected before (kept in UnSelectPage)
                // gets its first icon back, and the newly current page gets its second icon. On
                // the first change UnSelectPage is still empty, so the home icon is reset.
                homeTabbedPage.CurrentPageChanged += (sender, e) =>
                {
                    ((TabbedPage)sender).Title = homeTabbedPage?.CurrentPage?.Title;
                    if (StringHelper.IsNullOrEmpty(UnSelectPage) || UnSelectPage is HomePage)
                    {
                        homePage.Icon = "home_nor1.png";
                    }
                    else if (UnSelectPage is ControlListPage)
                    {
                        controlListPage.Icon = "control_nor1.png";
                    }
                    else if (UnSelectPage is DeviceListPage)
                    {
                        deviceListPage.Icon = "manage_nor1.png";
                    }
                    else if (UnSelectPage is MyPage)
                    {
                        myPage.Icon = "me_nor1.png";
                    }

                    // Stored before the new icon is set, so the next change knows which tab to
                    // reset.
                    UnSelectPage = homeTabbedPage?.CurrentPage;
                    if (homeTabbedPage?.CurrentPage is HomePage)
                    {
                        homePage.Icon = "home_pre11.png";
                    }
                    else if (homeTabbedPage?.CurrentPage is ControlListPage)
                    {
                        controlListPage.Icon = "control_pre11.png";
                    }
                    else if (homeTabbedPage?.CurrentPage is DeviceListPage)
                    {
                        deviceListPage.Icon = "manage_pre11.png";
                    }
                    else if (homeTabbedPage?.CurrentPage is MyPage)
                    {
                        myPage.Icon = "me_pre11.png";
                    }
                };
            }

            // Other platforms skip this block. They only run the shared steps that follow.
            if (Device.RuntimePlatform == Device.iOS)
            {
                // 如果含有Token则已经登录过
                if (StringHelper.IsNotNullOrEmpty(ApiTokenSettings.Current.AccessToken))
                {
                    Login login = new UserInfo().GetLoginInfo();

                    // Any of three conditions sends the user to LoginPage: no stored login, a
                    // stored login without an access token, or AutoLogin turned off. This holds
                    // even when ApiTokenSettings still has a token.
                    if (StringHelper.IsNullOrEmpty(login) || StringHelper.IsNullOrEmpty(login.AccessToken) || !login.AutoLogin)
                    {
                        //AccessToken为空时表示未登录过
                        await homeNavigationPage.PushAsync(new LoginPage(), false);
                    }
                    else
                    {
                        // The stored login is copied field by field into UserSession, and its
                        // token into Constants.ApiToken, so later API calls can run without a new
                        // login.
                        LoginStats = true;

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
                    }
                }
                else//Token不存在则跳转到登录页面
                {
                    await homeNavigationPage.PushAsync(new LoginPage(), false);
                }
            }

            // These steps run one after another, each waiting for the previous one. OnResume comes
            // first, then the URL setup, then the version check, then the online-device check. Log
            // upload runs last and only when the current API version is Beta.
            OnResume();

            await SetUrl();
            //检查应用最新版本更新
            await CheckNewVersion();

            //判断是否含有设备是在线的
            await CheckOnLineDev();

            // Log files are uploaded only in the Beta version.
            if (ApiSettings.Current.CurrentVersion == ApiVersion.Beta)
                await UploadLogFile();
        }
    }
}
