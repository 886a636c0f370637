/*
 * These App handlers keep the four tabs of the home tabbed page in step with the shared lists in
 * BaseDB and with the network state, and check for a newer app build. Each handler finds a tab's
 * view model by its position in homeTabbedPage.Children (0 home, 1 control list, 2 device list, 3
 * "my") through its BindingContext, and skips any tab whose cast fails. A handler either copies a
 * BaseDB list into the view model's collections or calls the view model's own
 * ExecuteRefreshCommandAsync. Failures go to App Center Crashes with a property dictionary that
 * records which view models were reached. Connectivity changes reconnect or close the websocket
 * and set NetworkUnavailable on every tab and on the current navigation page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.ViewModel;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.Model;
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Resx;

namespace ZendeTix.Shared
{
    public partial class App : Application
    {
        /// <summary>
        /// The handler is attached on the first resume, and again on any resume while LoginStats is
        /// true. The registered flag stops repeat attaches otherwise.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (!registered || LoginStats)
            {
                registered = true;
                // Any earlier attach is removed first, so the handler runs once for one change.
                Connectivity.ConnectivityChanged -= HandleConnectivityChanged;
                Connectivity.ConnectivityChanged += HandleConnectivityChanged;
            }
        }

        /// <summary>
        /// 删除共享的设备
        /// </summary>
        private async void DeleteUserShares(Dictionary<string, string> properties = null)
        {
            // Unlike RefreshDevList, this reloads each tab through its refresh command rather than
            // copying from BaseDB. When properties is null, the ?.Add calls skip the tagging.
            try
            {
                // A null homeTabbedPage or page gives null here, and the cast fails on any other
                // view model type. An index past the end of Children throws, and the catch below
                // handles it.
                HomePageViewModel homeViewModel = homeTabbedPage?.Children[0]?.BindingContext as HomePageViewModel;
                if (homeViewModel.IsNotNullOrEmpty())
                {
                    properties?.Add("HomePageViewModel", "IsNotNullOrEmpty");
                    // The continuation recounts online devices from BaseDB.devList once the
                    // refresh ends. Because the continuation task is awaited, an exception inside
                    // it reaches the catch below.
                    await homeViewModel.ExecuteRefreshCommandAsync(1, 999).ContinueWith(t =>
                    {
                        homeViewModel.OnLine = BaseDB.devList.Where(d => d.State.IsNotNullOrEmpty() && d.State.IsOnline).Count();
                    });
                }
                ControlListViewModel controlViewModel = homeTabbedPage?.Children[1]?.BindingContext as ControlListViewModel;
                if (controlViewModel.IsNotNullOrEmpty())
                {
                    properties?.Add("ControlListViewModel", "IsNotNullOrEmpty");
                    // The three calls differ only in their first argument. Each is awaited, so
                    // they run one after another, never at once.
                    await controlViewModel.ExecuteRefreshCommandAsync(0, 1, 999);
                    await controlViewModel.ExecuteRefreshCommandAsync(1, 1, 999);
                    await controlViewModel.ExecuteRefreshCommandAsync(2, 1, 999);
                }
                DeviceListViewModel deviceViewModel = homeTabbedPage?.Children[2]?.BindingContext as DeviceListViewModel;
                if (deviceViewModel.IsNotNullOrEmpty())
                {
                    properties?.Add("DeviceListViewModel", "IsNotNullOrEmpty");
                    await deviceViewModel.ExecuteRefreshCommandAsync(0, 1, 999);
                    await deviceViewModel.ExecuteRefreshCommandAsync(1, 1, 999);
                    await deviceViewModel.ExecuteRefreshCommandAsync(2, 1, 999);
                }
            }
            catch (Exception er)
            {
                // By this point properties holds one entry for each view model reached, which
                // shows in the report how far the method got.
                Crashes.TrackError(er, properties);
            }
        }

        /// <summary>
        /// 刷新设备列表
        /// </summary>
        private void RefreshDevList()
        {
            // These tags name the subscriber and message, so a tracked error can be traced back to
            // this handler.
            Dictionary<string, string> properties = new Dictionary<string, string>()
            {
                { "Subscriber", "MessagingCenter" },
                { "Message", "RefreshDevList" }
            };
            try
            {
                HomePageViewModel homeViewModel = homeTabbedPage?.Children[0]?.BindingContext as HomePageViewModel;
                if (homeViewModel.IsNotNullOrEmpty())
                {
                    properties.Add("HomePageViewModel", "IsNotNullOrEmpty");
                    // An empty cache gives 0 online of 0.
                    if (BaseDB.devList != null)
                    {
                        // Only devices whose State is present and IsOnline count as online.
                        int a = BaseDB.devList.Where(d => d.State.IsNotNullOrEmpty() && d.State.IsOnline).Count();
                        int b = BaseDB.devList.Count();

                        homeViewModel.OnLine = a;
                        // DevSum is the larger of the total and the online count. For example, 3
                        // online of 5 cached gives OnLine 3 and DevSum 5.
                        homeViewModel.DevSum = b > a ? b : a;
                    }
                }
                ControlListViewModel controlViewModel = homeTabbedPage?.Children[1]?.BindingContext as ControlListViewModel;
                if (controlViewModel.IsNotNullOrEmpty())
                {
                    properties.Add("ControlListViewModel", "IsNotNullOrEmpty");
                    // Clearing first stops duplicates. If devList is null or empty, the list stays
                    // empty rather than keeping stale entries.
                    controlViewModel.DataList.Clear();
                    if (BaseDB.devList.IsNotNullOrEmpty())
                    {
                        controlViewModel.DataList.AddRange(BaseDB.devList);
                    }
                }
                DeviceListViewModel deviceViewModel = homeTabbedPage?.Children[2]?.BindingContext as DeviceListViewModel;
                if (deviceViewModel.IsNotNullOrEmpty())
                {
                    properties.Add("DeviceListViewModel", "IsNotNullOrEmpty");
                    deviceViewModel.DataList.Clear();
                    if (BaseDB.devList.IsNotNullOrEmpty())
                    {
                        deviceViewModel.DataList.AddRange(BaseDB.devList);
                    }
                }
            }
            catch (Exception er)
            {
                Crashes.TrackError(er, properties);
            }
        }

        /// <summary>
        /// 刷新合并列表
        /// </summary>
        private async void RefreshMergeList(bool isRefresh = false)
        {
            // This is async void, so callers can't await it, and every exception must be handled
            // by the catch below.
            Dictionary<string, string> properties = new Dictionary<string, string>()
            {
                { "Subscriber", "MessagingCenter" },
                { "Message", "RefreshMergeList" }
            };
            try
            {
                ControlListViewModel controlViewModel = homeTabbedPage?.Children[1]?.BindingContext as ControlListViewModel;
                if (controlViewModel.IsNotNullOrEmpty())
                {
                    properties.Add("ControlListViewModel", "IsNotNullOrEmpty");
                    // With isRefresh, the tab reloads through its refresh command with first
                    // argument 1. Otherwise it takes the cached BaseDB.mergeList.
                    if (isRefresh)
                    {
                        await controlViewModel.ExecuteRefreshCommandAsync(1, 1, 999);
                    }
                    else
                    {
                        // Clear, then AddRange, replaces the whole merge list. A null or empty
                        // cache leaves it empty.
                        controlViewModel.MergeList.Clear();
                        if (BaseDB.mergeList.IsNotNullOrEmpty())
                        {
                            controlViewModel.MergeList.AddRange(BaseDB.mergeList);
                        }
                    }
                }
                DeviceListViewModel deviceViewModel = homeTabbedPage?.Children[2]?.BindingContext as DeviceListViewModel;
                if (deviceViewModel.IsNotNullOrEmpty())
                {
                    properties.Add("DeviceListViewModel", "IsNotNullOrEmpty");
                    if (isRefresh)
                    {
                        await deviceViewModel.ExecuteRefreshCommandAsync(1, 1, 999);
                    }
                    else
                    {
                        deviceViewModel.MergeList.Clear();
                        if (BaseDB.mergeList.IsNotNullOrEmpty())
                        {
                            deviceViewModel.MergeList.AddRange(BaseDB.mergeList);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Crashes.TrackError(er, properties);
            }
        }

        /// <summary>
        /// 刷新空间列表
        /// </summary>
        private void RefreshHouseList()
        {
            // Only the control and device tabs keep a house list, so the home tab is not touched
            // here.
            Dictionary<string, string> properties = new Dictionary<string, string>()
            {
                { "Subscriber", "MessagingCenter" },
                { "Message", "RefreshHouseList" }
            };
            try
            {
                ControlListViewModel controlViewModel = homeTabbedPage?.Children[1]?.BindingContext as ControlListViewModel;
                if (controlViewModel.IsNotNullOrEmpty())
                {
                    properties.Add("ControlListViewModel", "IsNotNullOrEmpty");
                    // The collection is emptied before refilling, so a null or empty
                    // BaseDB.houseList leaves the tab with no entries.
                    controlViewModel.HouseList.Clear();
                    if (BaseDB.houseList.IsNotNullOrEmpty())
                    {
                        controlViewModel.HouseList.AddRange(BaseDB.houseList);
                    }
                }
                DeviceListViewModel deviceViewModel = homeTabbedPage?.Children[2]?.BindingContext as DeviceListViewModel;
                if (deviceViewModel.IsNotNullOrEmpty())
                {
                    properties.Add("DeviceListViewModel", "IsNotNullOrEmpty");
                    deviceViewModel.HouseList.Clear();
                    if (BaseDB.houseList.IsNotNullOrEmpty())
                    {
                        deviceViewModel.HouseList.AddRange(BaseDB.houseList);
                    }
                }
            }
            catch (Exception er)
            {
                Crashes.TrackError(er, properties);
            }
        }

        /// <summary>
        /// 更新设备状态
        /// </summary>
        private void UpdataDevStats(DevStateModel devState, Dictionary<string, string> properties = null)
        {
            try
            {
                // All view model changes run inside this delegate on the main thread. The catch
                // below wraps only the posting of the delegate, because its body runs later.
                Device.BeginInvokeOnMainThread(() =>
                {
                    HomePageViewModel homeViewModel = homeTabbedPage?.Children[0]?.BindingContext as HomePageViewModel;
                    if (homeViewModel.IsNotNullOrEmpty())
                    {
                        properties?.Add("HomePageViewModel", "IsNotNullOrEmpty");
                        // Counts change only for a non-empty cache. A null or empty devList leaves
                        // the earlier OnLine and DevSum in place.
                        if (BaseDB.devList.IsNotNullOrEmpty())
                        {
                            int a = BaseDB.devList.Where(d => d.State.IsNotNullOrEmpty() && d.State.IsOnline).Count();
                            int b = BaseDB.devList.Count();
                            homeViewModel.OnLine = a;
                            homeViewModel.DevSum = b > a ? b : a;
                        }
                    }
                    ControlListViewModel controlViewModel = homeTabbedPage?.Children[1]?.BindingContext as ControlListViewModel;
                    if (controlViewModel.IsNotNullOrEmpty())
                    {
                        properties?.Add("ControlListViewModel", "IsNotNullOrEmpty");
                        // The device is matched by id in the control tab's DataList, and only the
                        // first match is updated. The device tab is not changed here.
                        reDevsApiModel controlDev = controlViewModel.DataList.FirstOrDefault(x => x.id == devState.id);
                        if (controlDev.IsNotNullOrEmpty())
                        {
                            // The whole State object is replaced, so the online test below reads
                            // the new state.
                            controlDev.State = devState;
                            if (BaseDB.devList.IsNotNullOrEmpty())
                            {
                                // dataDev is the same device in the BaseDB cache. It may be null
                                // when the id isn't cached, so each write to it is guarded.
                                reDevsApiModel dataDev = BaseDB.devList.FirstOrDefault(x => x.id == devState.id);
                                // Online devices get the dark text colour #333333. Offline
                                // devices, or devices with no state, get gray, on both the tab
                                // item and the cached item.
                                if (controlDev.State.IsNotNullOrEmpty() && controlDev.State.IsOnline)
                                {
                                    controlDev.OnLineColor = Color.FromHex("#333333");
                                    if (dataDev != null) dataDev.OnLineColor = Color.FromHex("#333333");
                                }
                                else
                                {
                                    controlDev.OnLineColor = Color.Gray;
                                    if (dataDev != null) dataDev.OnLineColor = Color.Gray;
                                }
                            }
                        }
                    }
                });
            }
            catch (Exception er)
            {
                Crashes.TrackError(er, properties);
            }
        }

        private void HandleConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Both branches run on the main thread, because they change view model properties
            // bound to the UI.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Only NetworkAccess.Internet counts as connected. Every other value, such as
                // local-only or no access, takes the else branch and closes the socket.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // The websocket reconnect is awaited before any tab clears its
                    // NetworkUnavailable flag.
                    await wsConnect.Instance.ConnectionWS(false);
                    HomePageViewModel homeViewModel = homeTabbedPage?.Children[0]?.BindingContext as HomePageViewModel;
                    if (homeViewModel.IsNotNullOrEmpty())
                    {
                        homeViewModel.NetworkUnavailable = false;
                    }
                    ControlListViewModel controlViewModel = homeTabbedPage?.Children[1]?.BindingContext as ControlListViewModel;
                    if (controlViewModel.IsNotNullOrEmpty())
                    {
                        controlViewModel.NetworkUnavailable = false;
                    }
                    DeviceListViewModel deviceViewModel = homeTabbedPage?.Children[2]?.BindingContext as DeviceListViewModel;
                    if (deviceViewModel.IsNotNullOrEmpty())
                    {
                        deviceViewModel.NetworkUnavailable = false;
                    }
                    MyViewModel myViewModel = homeTabbedPage?.Children[3]?.BindingContext as MyViewModel;
                    if (myViewModel.IsNotNullOrEmpty())
                    {
                        myViewModel.NetworkUnavailable = false;
                    }
                    // If MainPage is not a NavigationPage, the tab updates above stand and only
                    // the current-page step is skipped.
                    NavigationPage nav = Application.Current?.MainPage as NavigationPage;
                    if (nav == null)
                    {
                        return;
                    }
                    // The page on top of the navigation stack also gets the flag, so a pushed page
                    // not among the tabs reflects the change too.
                    ViewModelBase basePageView = nav.CurrentPage.BindingContext as ViewModelBase;
                    if (basePageView.IsNotNullOrEmpty())
                    {
                        basePageView.NetworkUnavailable = false;
                    }
                }
                else
                {
                    // Going offline closes the socket at once, with nothing awaited, then marks
                    // every view model as NetworkUnavailable.
                    wsConnect.Instance.CloseWS();
                    HomePageViewModel homeViewModel = homeTabbedPage?.Children[0]?.BindingContext as HomePageViewModel;
                    if (homeViewModel.IsNotNullOrEmpty())
                    {
                        homeViewModel.NetworkUnavailable = true;
                    }
                    ControlListViewModel controlViewModel = homeTabbedPage?.Children[1]?.BindingContext as ControlListViewModel;
                    if (controlViewModel.IsNotNullOrEmpty())
                    {
                        controlViewModel.NetworkUnavailable = true;
                    }
                    DeviceListViewModel deviceViewModel = homeTabbedPage?.Children[2]?.BindingContext as DeviceListViewModel;
                    if (deviceViewModel.IsNotNullOrEmpty())
                    {
                        deviceViewModel.NetworkUnavailable = true;
                    }
                    MyViewModel myViewModel = homeTabbedPage?.Children[3]?.BindingContext as MyViewModel;
                    if (myViewModel.IsNotNullOrEmpty())
                    {
                        myViewModel.NetworkUnavailable = true;
                    }
                    NavigationPage nav = Application.Current?.MainPage as NavigationPage;
                    if (nav == null)
                    {
                        return;
                    }
                    ViewModelBase basePageView = nav.CurrentPage.BindingContext as ViewModelBase;
                    if (basePageView.IsNotNullOrEmpty())
                    {
                        basePageView.NetworkUnavailable = true;
                    }
                }
            });
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        public static async Task CheckNewVersion()
        {
            // The property dictionary goes with any error to Crashes. Later it also carries the
            // raw response body.
            Dictionary<string, string> properties = new Dictionary<string, string>()
                {
                    { "Class", "App" },
                    { "Message", "CheckNewVersion" }
                };
            try
            {
                // A new HttpClient is made on each call, with gzip and deflate responses
                // decompressed automatically.
                HttpClient httpClient = new HttpClient(new HttpClientHandler { AutomaticDecompression = System.Net.DecompressionMethods.Deflate | System.Net.DecompressionMethods.GZip });
                // Only Android and iOS are checked. On any other runtime platform the method does
                // nothing.
                if (Device.RuntimePlatform == Device.Android)
                {
                    // The request URL is the configured VersionCheckUrl base with a latest-app
                    // path, an app identifier and a token query string.
                    string url = Helpers.Settings.ApiSettings.Current.VersionCheckUrl + "apps/latest/" + (Device.RuntimePlatform == Device.iOS ? "<FIR_IOS_APP_ID>" : "<FIR_ANDROID_APP_ID>") + "?api_token=<FIR_API_TOKEN>";
                    HttpResponseMessage response = await httpClient.GetAsync(url);
                    // Only a 200 response is read. Any other status, success or not, ends the
                    // check quietly.
                    if (response.IsSuccessStatusCode && (int)response.StatusCode == 200)
                    {
                        VersionModel versionModel = null;
                        string responseContentResult = await response.Content.ReadAsStringAsync();
                        // The raw body goes into properties, so a parse failure below is reported
                        // with the text that caused it.
                        properties?.Add("VersionModel", responseContentResult);
                        versionModel = JsonHelper.Deserialize<VersionModel>(responseContentResult);
                        // Build numbers are compared as integers. For example, a remote Build of
                        // "42" against a CurrentBuild of "41" prompts the user, and a non-numeric
                        // string throws into the catch.
                        if (versionModel.IsNotNullOrEmpty() && int.Parse(versionModel.Build) > int.Parse(VersionTracking.CurrentBuild))
                        {
                            // HasNewVersion is set before the user answers, so it stays true even
                            // if the update is cancelled.
                            HasNewVersion = true;
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // The alert runs on the main thread. Only "update now" opens
                                // Install_Url, in the system-preferred browser.
                                if (await Current?.MainPage.DisplayAlert(AppResources.Language_VersionUpdate, AppResources.Language_VersionUpdateMessage, AppResources.Language_UpdateNow, AppResources.Language_Cancel))
                                {
                                    await Browser.OpenAsync(versionModel.Install_Url, BrowserLaunchMode.SystemPreferred);
                                }
                            });
                        }
                    }
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    // The App Store lookup endpoint returns JSON with a results array, which is
                    // read into IOSResultModel.
                    string url = "https://itunes.apple.com/lookup?id=<APP_STORE_ID>";
                    HttpResponseMessage response = await httpClient.GetAsync(url);
                    if (response.IsSuccessStatusCode && (int)response.StatusCode == 200)
                    {
                        string responseContentResult = await response.Content.ReadAsStringAsync();
                        properties?.Add("VersionModel", responseContentResult);
                        IOSResultModel iosResultModel = JsonHelper.Deserialize<IOSResultModel>(responseContentResult);
                        if (iosResultModel != null)
                        {
                            if (iosResultModel.results != null && iosResultModel.results.Count > 0)
                            {
                                // Only the first result is used. An empty or missing results list
                                // ends the check with no prompt.
                                IOSVersionModel iosVersionModel = iosResultModel.results[0];
                                if (CheckIOSVersion(iosVersionModel.version))
                                {
                                    HasNewVersion = true;
                                    // When CheckForcedUpdate returns true, a VersionUpdatePage
                                    // popup is pushed whose callback opens the store page.
                                    // Otherwise the user gets a cancellable alert.
                                    if (await CheckForcedUpdate() == true)
                                    {
                                        await NavigationHelper.PushPopupAsync(Navigation, new VersionUpdatePage(async () =>
                                        {
                                            await Browser.OpenAsync(iosVersionModel.trackViewUrl, BrowserLaunchMode.External);
                                        }), false);
                                    }
                                    else
                                    {
                                        if (await Current?.MainPage.DisplayAlert(AppResources.Language_VersionUpdate, AppResources.Language_VersionUpdateMessage, AppResources.Language_UpdateNow, AppResources.Language_Cancel))
                                        {
                                            await Browser.OpenAsync(iosVersionModel.trackViewUrl, BrowserLaunchMode.External);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception er)
            {
                // Network, parse and UI exceptions from either platform branch end up here. No
                // prompt is shown once one is thrown.
                Crashes.TrackError(er, properties);
            }
        }

        /// <summary>
        /// Ios更新
        /// </summary>
        static bool CheckIOSVersion(string newVersion)
        {
            // Returns true only when newVersion is judged newer than
            // VersionTracking.CurrentVersion. Null or empty input, and any exception, give false.
            try
            {
                if (newVersion.IsNotNullOrEmpty())
                {
                    float CurrentVersion = 0;
                    float NewVersion = 0;
                    // Versions are compared segment by segment when both parse as Version.
                    if (Version.TryParse(VersionTracking.CurrentVersion, out Version currentParsed) && Version.TryParse(newVersion, out Version newParsed))
                    {
                        // Segments are compared as numbers. For example, current "1.2.10" against
                        // new "1.3" compares 1.3 with 1.2.10 and returns true.
                        return newParsed > currentParsed;
                    }
                    // Otherwise dots are stripped before parsing, so "1.2.10" becomes 1210 and
                    // "1.3" becomes 13. A string that fails to parse stays at 0.
                    float.TryParse(VersionTracking.CurrentVersion.Replace(".", ""), out CurrentVersion);
                    // The fallback is used when either string is not a valid Version, for example
                    // "2", since Version needs at least two parts. Current "1.9" against new "2"
                    // compares 19 with 2 and returns false.
                    float.TryParse(newVersion.Replace(".", ""), out NewVersion);
                    // Equal values return false, so a matching version never counts as an update.
                    if (NewVersion > CurrentVersion)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // An empty or null store version always counts as no update.
                    return false;
                }
            }
            catch (Exception)
            {
                // Any exception, for example a null CurrentVersion reaching Replace, is swallowed
                // and treated as no update.
                return false;
            }
        }
    }
}
