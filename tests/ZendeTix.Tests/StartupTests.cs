/*
 * Each test drives the whole app headless through one shared AppFixture: app.Phone runs code on
 * the main thread and reads the screen, and app.Server plays the back end. Accounts are created
 * and logged in through the fixture. Several tests change global state such as UserSession,
 * ApiSettings, the server's latest build or the network state, and they restore it before ending.
 * The Android stubs stand in for the device.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZendeTix.Core.Control;
using ZendeTix.Core.Interface;
using ZendeTix.Droid.Service;
using ZendeTix.Shared;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Helpers.Settings;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.ViewModel;
using ZendeTix.Shared.Droid.Renderer;

namespace ZendeTix.Tests
{
    /// <summary>
    /// Every class in the "app" collection shares the one AppFixture, and xUnit runs them one after
    /// another, so the global session and settings are never changed by two tests at once.
    /// </summary>
    [Collection("app")]
    public class StartupTests
    {
        readonly AppFixture app;
        public StartupTests(AppFixture app) => this.app = app;

        [Fact]
        public void StartShowsTheTabsAndTheLoginPage()
        {
            // Logging out first puts the login page on top, whatever state an earlier test left
            // behind.
            app.LogOut();
            var tabs = app.Phone.Main(() => ((NavigationPage)Application.Current.MainPage).RootPage as HomeTabbedPage);
            Assert.NotNull(tabs);
            // The tab order matters elsewhere: Tab(3) opens MyPage in the update test, and
            // Tab<...>(app, 0) and (app, 1) read the home and control list view models.
            Assert.Equal(new[] { typeof(HomePage), typeof(ControlListPage), typeof(DeviceListPage), typeof(MyPage) },
                app.Phone.Main(() => tabs.Children.Select(c => c.GetType()).ToArray()));
            Assert.IsType<LoginPage>(app.Phone.Top);
            // The login page's entries are drawn by the app's own renderer.
            var entry = app.Phone.Main(() => app.Phone.Find<DefaultEntry>("#0"));
            Assert.IsType<DefaultEntryRenderer>(app.Phone.Main(() => HeadlessPlatform.GetRenderer(entry)));
        }

        [Fact]
        public void PlatformServicesAreTheAndroidOnes()
        {
            Assert.IsType<WebSocket4NetService_Droid>(App._ws);
            Assert.IsType<Wifi_Droid>(DependencyService.Get<IWifi>());
            Assert.NotNull(DependencyService.Get<ISQLite>().GetConnection());
            Assert.True(DependencyService.Get<IDisplayService>().Width > 0);
            DependencyService.Get<IToast>().Send("hello from the app");
            Assert.Contains("hello from the app", Android.Widget.Toast.Shown);
        }

        /// <summary>The navigation page appears again, as when Android brings the app back to the screen.</summary>
        void ShowAgain() => app.Phone.Main(() =>
        {
            var page = (IPageController)Application.Current.MainPage;
            page.SendDisappearing();
            page.SendAppearing();
            return 0;
        });

        [Fact]
        public void AStoredAutoLoginSkipsTheLoginPage()
        {
            var account = app.NewAccount();
            app.LogIn(account);
            // The group is created with no devices, and then the session and the in-memory house
            // list are cleared. The later check for "Lobby" therefore proves the list came back
            // with the restored session and did not survive from the earlier login.
            Owned.Group(app, "Lobby", new reDevsApiModel[0]);
            UserSession.Clear();
            app.Phone.Main(() => { BaseDB.houseList?.Clear(); return 0; });
            ShowAgain();
            app.Phone.Settle();
            Assert.IsType<HomePage>(app.Phone.Top);
            Assert.Equal(account, UserSession.phonenumber);
            // Group shortcuts open groups from the list restored with the session.
            Assert.True(app.Phone.WaitFor(() => BaseDB.houseList?.Any(h => h.name == "Lobby") == true));
            var login = new UserInfo().GetLoginInfo();
            // With AutoLogin switched off in the stored login info, the next appearance must show
            // the login page instead of restoring the session.
            login.AutoLogin = false;
            new UserInfo().SetLoginInfo(login);
            ShowAgain();
            Assert.True(app.Phone.WaitFor(() => app.Phone.Top is LoginPage));
        }

        [Fact]
        public void UrlDiscoveryStoresTheAddressesAndConnects()
        {
            app.LogIn(app.NewAccount());
            var settings = ApiSettings.Current;
            // All three addresses are set to a local address that no test server answers on, so
            // the asserts below prove that SetUrl replaced them with the server's values.
            settings.LoginTokenUrl = settings.WebSocketUrl = settings.DownloadUrl = "http://127.0.0.1:9/";
            // SetUrl ends only once the addresses are stored and the socket is up, as the start's next steps need.
            HeadlessPlatform.Invoke(() => ((App)Application.Current).SetUrl());
            Assert.Equal(app.Server.SocketUrl, settings.WebSocketUrl);
            // This is the same socket state that the network test waits for after reconnecting.
            Assert.Equal(1, App._ws.GetWebSocketState());
            Assert.StartsWith(app.Server.ApiUrl, settings.LoginTokenUrl);
            Assert.Equal(app.Server.MediaUrl, settings.DownloadUrl);
        }

        [Fact]
        public void OneServiceClientSendsOneRequestAfterAnother()
        {
            var contract = Core.Service.ServiceContractList.GetContract("GetUrl");
            var client = new Core.Service.ServiceClient();
            // Two requests go through one client, and each must end without an exception, which
            // shows a client can be reused for a second request.
            foreach (var _ in new[] { 1, 2 })
                Assert.Null(client.Request(contract, Core.Configuration.Constants.ServiceHost[contract.Host], null).Result.Exception);
        }

        [Fact]
        public void ANewerBuildOffersTheUpdateAtStartAndFromAbout()
        {
            app.LogIn(app.NewAccount());
            // The count covers every dialog shown so far, so it only grows: 1 after the start
            // check, 2 after the About tap, and still 2 once no newer build exists.
            int Offers() => app.Phone.Dialogs.Count(d => d.Contains(AppResources.Language_VersionUpdateMessage));
            // The server reports build 2, while the stub package manager always reports version
            // code 1.
            app.Server.LatestBuild = "2";
            // The finally block puts the latest build back to "1" and clears HasNewVersion, so
            // later tests do not see an update offer.
            try
            {
                HeadlessPlatform.Invoke(() => App.CheckNewVersion());
                Assert.True(app.Phone.WaitFor(() => Offers() == 1));
                Assert.Equal(app.Server.BaseAddress + "apps/install/<FIR_ANDROID_APP_ID>", Browser.LastAddress);
                app.Phone.Tab(3);
                app.Phone.Tap(AppResources.Language_About);
                app.Phone.Tap(AppResources.Language_VersionUpdate);
                Assert.True(app.Phone.WaitFor(() => Offers() == 2));
                app.Server.LatestBuild = "1";
                app.Phone.Tap(AppResources.Language_VersionUpdate);
                Assert.Equal(2, Offers());
            }
            finally { app.Server.LatestBuild = "1"; App.HasNewVersion = false; }
        }

        [Fact]
        public void ADeviceSilentForFiveMinutesIsShownOffline()
        {
            var account = app.NewAccount();
            app.LogIn(account);
            int dev = AccountTests.OwnDevice(app);
            app.LogIn(account);
            var home = AccountTests.Tab<HomePageViewModel>(app, 0);
            Assert.True(app.Phone.WaitFor(() => home.OnLine == 1));
            // The device leaves the account, so no state reaches the app any more; its last one is six minutes old.
            AccountTests.Request(app, "DelDev", new ae<int>(dev));
            // CheckOnLineDev marks a device offline when its state is online and older than five
            // minutes, and it runs every 20 seconds. With the state six minutes old, the 25-second
            // wait covers at least one tick.
            app.Phone.Main(() => BaseDB.devList.First(d => d.id == dev).State.UpdateStateTime = DateTime.Now.AddMinutes(-6));
            Assert.True(app.Phone.WaitFor(() => home.OnLine == 0, 25000));
            // The control list shows the stale device in gray, because both tabs read the same
            // offline state.
            Assert.Equal(Color.Gray, app.Phone.Main(() => AccountTests.Tab<ControlListViewModel>(app, 1).DataList.First(d => d.id == dev).OnLineColor));
        }

        [Fact]
        public void LosingTheNetworkClosesTheSocketAndShowsTheBanner()
        {
            app.LogIn(app.NewAccount());
            try
            {
                // The finally block brings the network back even if an assert fails, so later
                // tests are not left offline.
                Connectivity.SetState(NetworkAccess.None);
                Assert.True(app.Phone.WaitFor(() => App._ws.GetWebSocketState() != 1));
                Assert.Contains(AppResources.Language_NetworkUnavailable, app.Phone.Screen());
            }
            finally { Connectivity.SetState(NetworkAccess.Internet); }
            // Reconnecting can take up to the 25-second wait once the network returns, and the
            // banner must be gone afterwards.
            Assert.True(app.Phone.WaitFor(() => App._ws.GetWebSocketState() == 1, 25000));
            Assert.DoesNotContain(AppResources.Language_NetworkUnavailable, app.Phone.Screen());
        }
    }
}
