/*
 * Sets up the app at startup and resolves its server addresses at run time. The constructor
 * selects the stable API version, creates the SQLite tables, applies the device culture on iOS and
 * Android, initializes FlowListView and AppCenter, then builds a tabbed home page wrapped in a
 * navigation page as MainPage. SetLoginInfo copies a login result into static UserSession fields
 * and stores the access token. SetUrl chains two requests: the first returns an IP result whose
 * query value feeds the second, which yields the API, socket and media addresses before the
 * websocket is connected.
 */
using ZendeTix.Core;
using DLToolkit.Forms.Controls;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Interface;
using ZendeTix.Core.Model;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Configuration;
using ZendeTix.Shared.Helpers;
using ZendeTix.Shared.Helpers.Settings;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;
using Plugin.Permissions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Application = Xamarin.Forms.Application;
using Color = Xamarin.Forms.Color;
using TabbedPage = Xamarin.Forms.TabbedPage;

namespace ZendeTix.Shared
{
    public partial class App : Application
    {
        /// <summary>
        /// Requires Current to exist and its MainPage to be a NavigationPage, which the constructor
        /// sets as its last step; otherwise the cast or the member access throws.
        /// </summary>
        public static INavigation Navigation => ((NavigationPage)Current?.MainPage).Navigation;
        /// <summary>
        /// Static, so the tabbed page built in the constructor is reachable from anywhere through
        /// App.
        /// </summary>
        public static TabbedPage homeTabbedPage = null;
        public static Xamarin.Forms.Page UnSelectPage;
        private bool registered;
        public HomeNavigationPage homeNavigationPage = null;

        public App()
        {
            InitializeComponent();
            // Set early because SetUrl reads CurrentVersion to choose the first value it sends.
            ApiSettings.Current.CurrentVersion = ApiVersion.Stable;

            SqliteHelper.Current.CreateAllTables();

            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                var localize = DependencyService.Get<ILocalize>();
                // Guards against no ILocalize implementation being registered; the default culture
                // is then kept.
                if (localize.IsNotNullOrEmpty())
                {
                    var ci = localize.GetCurrentCultureInfo();
                    AppResources.Culture = ci;    // set the RESX for resource localization
                    localize.SetLocale(ci); // set the Thread for locale-aware methods
                }
            }
            //FlowListView 初始化
            FlowListView.Init();
            //AppCenter 初始化
            StartAppCenter();
            ConstantManager.Setup();
            homeTabbedPage = LoadHomeTabbedPage();
            homeNavigationPage = new HomeNavigationPage(homeTabbedPage);
            // Only iOS gets the explicit bar colours; Android keeps the navigation page defaults.
            if (Device.RuntimePlatform == Device.iOS)
            {
                homeNavigationPage.BarTextColor = Color.White;
                homeNavigationPage.BarBackgroundColor = Color.FromHex("#02c158");
            }
            MainPage = homeNavigationPage;
        }
        public Xamarin.Forms.TabbedPage LoadHomeTabbedPage()
        {
            var HomeTabPage = new HomeTabbedPage
            {
                Title = AppResources.Language_AppName,
                BarBackgroundColor = Color.White,
                SelectedColor = Constants.LOGIN_COLOR
            };
            // On<Android>() configures HomeTabPage itself, so HomeTabPage is returned and the
            // result is not needed; on Android the tabs sit at the bottom and up to four pages on
            // each side of the selected one stay loaded.
            var page = HomeTabPage.On<Xamarin.Forms.PlatformConfiguration.Android>()
                .SetToolbarPlacement(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom)
                .SetOffscreenPageLimit(4);
            return HomeTabPage;
        }
        /// <summary>
        /// 设置登录信息
        /// </summary>
        /// <param name="loginInfo"></param>
        public void SetLoginInfo(Login loginInfo)
        {
            // The id is turned into a string; a null loginInfo throws here before any field is
            // set.
            UserSession.id = loginInfo.id.ToString();
            UserSession.nickname = loginInfo.nickname;
            UserSession.avatarurl = loginInfo.avatarurl;
            UserSession.phonenumber = loginInfo.phonenumber;
            UserSession.username = loginInfo.username;
            UserSession.city = loginInfo.city;
            UserSession.country = loginInfo.country;
            UserSession.province = loginInfo.province;

            // The token goes to ApiTokenSettings rather than UserSession.
            ApiTokenSettings.Current.AccessToken = loginInfo.AccessToken;

            UserSession.email = loginInfo.email;
            UserSession.udid = loginInfo.udid;
        }
        /// <summary>
        /// 设置域名
        /// </summary>
        /// <returns></returns>
        public async Task SetUrl()
        {
            // The continuation's inner task is unwrapped, so a caller of SetUrl resumes only after
            // the address requests, assignments and socket connect have completed.
            await BusinessService.Request(nameof(BusinessPageEnum.GetIpUrl)).ContinueWith(async result =>
            {
                // If the request task faulted, Result throws and the exception reaches the caller
                // through Unwrap.
                var response = result.Result;
                // Any failure at each of these checks ends the method with all addresses unchanged
                // and no socket connection.
                if (response.Exception == null)
                {
                    var ipObj = JsonHelper.Deserialize<ip>(response.Message.ObjToStr());
                    if (ipObj != null)
                    {
                        //字符串拼接顺序为  版本（测试版=0,稳定版=1)+包名或ID+短域名的key值+短域名拼接的编码+token
                        var urlObj = new FeedBack<int, int, int, string, string, string>(ApiSettings.Current.CurrentVersion == ApiVersion.Beta ? 0 : 1, 1, 1, ipObj.query, "1", "YOUR_URL_SERVICE_TOKEN");
                        var urlResponse = await BusinessService.Request(nameof(BusinessPageEnum.GetUrl), urlObj);
                        if (urlResponse.Exception == null)
                        {
                            var URLmodel = JsonHelper.Deserialize<GetUrl>(urlResponse.Message.ObjToStr());
                            if (URLmodel != null)
                            {
                                //赋值读取step2
                                ApiSettings.Current.LoginTokenUrl = URLmodel.api_url;
                                // The same api_url fills both LoginTokenUrl and MainUrl.
                                ApiSettings.Current.WebSocketUrl = URLmodel.socket_url;
                                //赋值读取step3
                                ApiSettings.Current.MainUrl = URLmodel.api_url;
                                // All four addresses are assigned before the websocket connect
                                // that follows.
                                ApiSettings.Current.DownloadUrl = URLmodel.media_url;
                                //初始化websocket链接
                                await wsConnect.Instance.ConnectionWS(true);
                            }
                        }
                    }
                }
            }).Unwrap();
        }
    }
}
