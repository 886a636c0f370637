/*
 * Covers the Home dashboard: device and online counters, connection colour, shortcut tiles,
 * scanning shared devices, and pushed state changes. View models are read straight from the tabbed
 * main page on the main thread through Phone.Main. Shortcuts are created and read with direct
 * requests, so each test can compare tiles with the server's list. Both dialog and Android toast
 * records are cleared per test. Dispose releases the devices of whoever is logged in at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xunit;
using ZendeTix.Launcher;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.ViewModel;

namespace ZendeTix.Tests
{
    [Collection("app")]
    public class HomeTests : IDisposable
    {
        readonly AppFixture app;
        Phone Phone => app.Phone;

        public HomeTests(AppFixture app)
        {
            this.app = app;
            lock (UserDialogs.Shown) UserDialogs.Shown.Clear();
            lock (Android.Widget.Toast.Shown) Android.Widget.Toast.Shown.Clear();
        }

        public void Dispose() => Owned.Free(app);

        /// <summary>
        /// The main page is a NavigationPage rooted in the tabbed page. Child 0 is Home, 1 the
        /// control list and 2 the device list.
        /// </summary>
        TabbedPage Tabs => (TabbedPage)((NavigationPage)Application.Current.MainPage).RootPage;
        HomePageViewModel Home => Phone.Main(() => (HomePageViewModel)Tabs.Children[0].BindingContext);
        /// <summary>
        /// Null when the control list has no row with that id.
        /// </summary>
        reDevsApiModel ControlRow(int id) => Phone.Main(() => ((ControlListViewModel)Tabs.Children[1].BindingContext).DataList.FirstOrDefault(d => d.id == id));

        /// <summary>
        /// Type 0 is used below with a device id and type 2 with a group id.
        /// </summary>
        void Shortcut(int type, int id, string name) =>
            Owned.Request(app, "AddShortcut", new { UserId = UserSession.id, Type = type, DeviceId = id, CreateTime = DateTime.Now, Name = name });

        /// <summary>
        /// A null reply counts as no shortcuts.
        /// </summary>
        List<reShortCut> Shortcuts() => (List<reShortCut>)Owned.Request(app, "GetShortcutList").Message ?? new List<reShortCut>();

        [Fact]
        public void DashboardShowsCountsConnectionAndTiles()
        {
            var (_, devs) = Owned.Account(app, 2, d => Shortcut(0, d[0].id, d[0].name));
            Phone.Tab(0);
            Assert.True(Phone.WaitFor(() => Home.OnLine == 2), "both devices report online");
            Assert.Equal(2, Home.DevSum);
            var screen = Phone.Screen();
            // The connection dot in its online colour.
            Assert.Contains("\"●\" (#FF02C158)", screen);
            Assert.Contains("0: " + devs[0].name, screen);
        }

        [Fact]
        public void AddingAShortcutAddsItsTile()
        {
            var (_, devs) = Owned.Account(app, 1);
            Phone.Tab(0);
            Phone.Tap(AppResources.Language_AddShortcut);
            Assert.IsType<AddShortcutPage>(Phone.Top);
            Phone.Tap(AppResources.Language_Confirm);

            Assert.IsType<HomePage>(Phone.Top);
            Assert.Contains("0: " + devs[0].name, Phone.Screen());
            Assert.Equal(devs[0].id, Shortcuts().Single().originalid);
        }

        [Fact]
        public void ExistingShortcutAndTheLimitAreTold()
        {
            Owned.Account(app, 2, d =>
            {
                Shortcut(0, d[0].id, d[0].name);
                // One device shortcut plus seven group shortcuts makes 8. The test treats that as
                // full, and the count is still 8 at the end.
                for (int i = 1; i < 8; i++) Shortcut(2, Owned.Group(app, "G" + i, new reDevsApiModel[0]), "G" + i);
            });
            Phone.Tab(0);
            Phone.Tap(AppResources.Language_AddShortcut);
            // Confirming the default pick, the device that already has a tile, is refused as
            // existing.
            Phone.Tap(AppResources.Language_Confirm);
            Assert.Contains(AppResources.Language_ExistentShortcut, Android.Widget.Toast.Shown);

            // Row 1 is a different entry, so this refusal comes from the limit instead.
            Phone.Pick("ListDeviceModel", 1);
            Phone.Tap(AppResources.Language_Confirm);
            Assert.Contains(AppResources.Language_ShortCutOutOfLimit, Android.Widget.Toast.Shown);
            Assert.IsType<AddShortcutPage>(Phone.Top);
            Phone.Tap("outside");
            Assert.Equal(8, Shortcuts().Count);
        }

        [Fact]
        public void DeletingATileDeletesItsShortcut()
        {
            var (_, devs) = Owned.Account(app, 1, d => Shortcut(0, d[0].id, d[0].name));
            Phone.Tab(0);
            // Taps the close2 element inside the tile named after the device.
            Phone.TapInItem("FlowListView", 0, devs[0].name + " > close2");

            Assert.Contains(AppResources.Language_DeleteSuccess, Owned.Toasts());
            Assert.Contains("[list FlowListView] 0 items", Phone.Screen());
            Assert.Empty(Shortcuts());
        }

        [Fact]
        public void DeletingATileWhoseShortcutIsGoneIsToldAsFailed()
        {
            var (_, devs) = Owned.Account(app, 1, d => Shortcut(0, d[0].id, d[0].name));
            // Removed on the server only, so the app still shows a tile whose shortcut is gone.
            Owned.Request(app, "DelShortcut", new ShortcutParameter<int>(Shortcuts().Single().id));   // from another phone
            Phone.Tab(0);
            Phone.TapInItem("FlowListView", 0, devs[0].name + " > close2");

            // Exactly one toast, the failure, and the tile stays.
            Assert.Equal(new[] { AppResources.Language_DeleteFailed }, Owned.Toasts());
            Assert.Contains("[list FlowListView] 1 items", Phone.Screen());
        }

        [Fact]
        public void TilesOpenTheirDeviceOrGroup()
        {
            var (_, devs) = Owned.Account(app, 2, d =>
            {
                Shortcut(0, d[0].id, d[0].name);
                Shortcut(2, Owned.Group(app, "Hall", d), "Hall");
            });
            // Straight after the log-in: the group list was loaded with it.
            Phone.Tab(0);

            Phone.TapInItem("FlowListView", 0, devs[0].name);
            Assert.IsType<ControlDeviceDetailsPage>(Phone.Top);
            Assert.EndsWith(devs[0].name, Phone.Top.Title);
            Phone.Back();
            Phone.TapInItem("FlowListView", 0, "Hall");
            Assert.IsType<ControlHouseDetailsPage>(Phone.Top);
            Assert.EndsWith("Hall", Phone.Top.Title);
            Phone.Tap(AppResources.Language_OFF);
            // A missing row or state counts as not yet switched, so polling continues.
            Assert.True(Phone.WaitFor(() => devs.All(d => ControlRow(d.id)?.State?.Open == false)), "OFF reaches the group's devices");
            Phone.Tap(AppResources.Language_ON);
            Assert.True(Phone.WaitFor(() => devs.All(d => ControlRow(d.id)?.State?.Open == true)));
            Phone.Back();
        }

        [Fact]
        public void ScanningASharedDeviceAddsItToTheLists()
        {
            var (owner, devs) = Owned.Account(app, 1);
            // A second account scans the first account's device. The owner logs back in at the end
            // so Dispose frees the owner's devices, since Free only frees devices of the session's
            // user.
            app.LogIn(app.NewAccount());
            Phone.Tab(0);
            Phone.Tap("toolbarShopList");
            Assert.IsType<ScannerPage>(Phone.Top);
            Phone.Scan(devs[0].udid);

            Assert.Contains(AppResources.Language_AddSuccess, Owned.Toasts());
            Assert.IsType<HomePage>(Phone.Top);
            // The device reports its state to its new viewer before the reply: still one device.
            Assert.True(Phone.WaitFor(() => Home.DevSum == 1 && Home.OnLine == 1));
            Phone.Tab(2);
            Phone.Tap(AppResources.Language_Device);
            Assert.Contains("[list listDevice] 1 items", Phone.Screen());
            Assert.Contains("0: " + devs[0].name, Phone.Screen());
            app.LogIn(owner);
        }

        [Fact]
        public void ScanningOwnOrAlreadySharedDeviceIsRefused()
        {
            var other = app.NewAccount();
            // During setup the owner shares with the other account, so that account already has
            // the device when it scans.
            var (owner, devs) = Owned.Account(app, 1, d => Owned.Request(app, "AddUserShares", new af<string, string>(other, "")));
            Phone.Tab(0);
            Phone.Tap("toolbarShopList");
            Phone.Scan(devs[0].udid);
            // The owner scanning its own device is refused.
            Assert.Contains(AppResources.Language_UnableToShareMyself, Owned.Toasts());

            app.LogIn(other);
            Phone.Tab(0);
            Phone.Tap("toolbarShopList");
            Phone.Scan(devs[0].udid);
            Assert.Contains(AppResources.Language_TheShareAlreadyExists, Owned.Toasts());
            Assert.IsType<HomePage>(Phone.Top);
            app.LogIn(owner);
        }

        [Fact]
        public void StatePushesUpdateCountersAndColoursAndLogOutClearsThem()
        {
            var (_, devs) = Owned.Account(app, 2, d => Shortcut(0, d[0].id, d[0].name));
            Assert.True(Phone.WaitFor(() => Home.OnLine == 2));
            int handled = 0;
            // Counts offline state messages; Interlocked because the handler runs off the test
            // thread.
            MessagingCenter.Subscribe<wsConnect, DevStateModel>(this, "PlayCurrentFile", (s, state) => { if (!state.IsOnline) Interlocked.Increment(ref handled); });
            app.Server.SetDeviceOnline(devs[1].udid, false);
            Assert.True(Phone.WaitFor(() => Home.OnLine == 1 && ControlRow(devs[1].id).OnLineColor == Color.Gray));
            // Lets pending deliveries finish before unsubscribing, so handled counts all of them.
            Phone.Settle();
            MessagingCenter.Unsubscribe<wsConnect, DevStateModel>(this, "PlayCurrentFile");
            Assert.Equal(1, handled);   // once, however often the socket was opened before
            Assert.Equal(2, Home.DevSum);
            app.Server.SetDeviceOnline(devs[1].udid, true);
            Assert.True(Phone.WaitFor(() => Home.OnLine == 2 && ControlRow(devs[1].id).OnLineColor == Color.FromHex("#333333")));

            // Devices are freed while a session still exists; after LogOut the counters, colour
            // and both lists must be emptied.
            Owned.Free(app);
            app.LogOut();
            Assert.Equal((0, 0, "Gray", 0), Phone.Main(() => (Home.OnLine, Home.DevSum, Home.OnLineColor, Home.DeviceList.Count)));
            Assert.Null(ControlRow(devs[0].id));
            Assert.Empty(Phone.Main(() => ((DeviceListViewModel)Tabs.Children[2].BindingContext).DataList));
        }
    }
}
