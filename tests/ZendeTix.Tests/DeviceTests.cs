/*
 * Drives device and group (house) management through the simulated phone and checks each result
 * twice: on screen and toasts, and again on the server through direct requests. Owned sets up each
 * test by registering a fresh account and claiming devices from the server's fixed QR list with
 * ScanAddDev. It then runs the optional setup and logs in again so the app loads everything as at
 * a real log-in. Tests share the "app" collection fixture, so the constructor clears recorded
 * dialogs. Dispose releases the account's devices so later tests can claim them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xunit;
using ZendeTix.Core.Service;
using ZendeTix.Launcher;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.ViewModel;

namespace ZendeTix.Tests
{
    /// <summary>
    /// The stand-in's few devices, bound to and freed from the logged-in account through the
    /// app's own requests (as the fixture registers accounts), so each test starts from an account
    /// that owns what it needs.
    /// </summary>
    static class Owned
    {
        /// <summary>
        /// The request runs on a pool thread and Result blocks until its reply arrives. Without a
        /// body, the one-argument overload is called.
        /// </summary>
        public static ServiceResponse Request(AppFixture app, string name, object body = null) =>
            app.Phone.Main(() => Task.Run(() => body == null ? BusinessService.Request(name) : BusinessService.Request(name, body)).Result);

        /// <summary>A new account, logged in, owning n devices and what setup adds, loaded as at any log-in.</summary>
        public static (string Account, List<reDevsApiModel> Devices) Account(AppFixture app, int n, Action<List<reDevsApiModel>> setup = null)
        {
            var account = app.NewAccount();
            app.LogIn(account);
            var devs = new List<reDevsApiModel>();
            // Offers each known QR in turn until n devices are held. A reply whose Message is not
            // a device, such as for one already owned, is skipped.
            foreach (var qr in app.Server.DeviceQrCodes)
                if (devs.Count < n && Request(app, "ScanAddDev", new ad<string>(qr)).Message is reDevsApiModel d) devs.Add(d);
            // Fails when the server has fewer than n unowned devices left.
            Assert.Equal(n, devs.Count);
            setup?.Invoke(devs);
            // The second log-in makes the app reload what was just claimed and set up. With n = 0
            // and no setup nothing changed, so it is skipped.
            if (n > 0 || setup != null) app.LogIn(account);
            return (account, devs);
        }

        /// <summary>The QR of a device nobody owns.</summary>
        public static string FreeQr(AppFixture app)
        {
            // Claims the first device that can be claimed and then deletes it, leaving it unowned.
            // Only its udid is kept for the caller to scan.
            var d = app.Server.DeviceQrCodes.Select(qr => Request(app, "ScanAddDev", new ad<string>(qr)).Message).OfType<reDevsApiModel>().First();
            Request(app, "DelDev", new ae<int>(d.id));
            return d.udid;
        }

        public static int Group(AppFixture app, string name, IEnumerable<reDevsApiModel> devs)
        {
            // The cast throws if AddHouse answers with anything but a house. Devices are added by
            // udid, not id.
            var house = (reHouseBaseApiModel)Request(app, "AddHouse", new { name, local = "" }).Message;
            foreach (var d in devs) Request(app, "AddDevToHouse", new { d.udid, house_id = house.id });
            return house.id;
        }

        /// <summary>
        /// One page large enough for every group; the same holds for the device and group-device
        /// lists below.
        /// </summary>
        public static List<reHouseBaseApiModel> Groups(AppFixture app) => (List<reHouseBaseApiModel>)Request(app, "GetHouseList", new { iPageIndex = 1, iPageSize = 99 }).Message;

        public static List<reDevsApiModel> Devices(AppFixture app) => (List<reDevsApiModel>)Request(app, "GetDevList", new { iPageIndex = 1, iPageSize = 999 }).Message;

        public static List<reDevsBaseApiModel> GroupDevices(AppFixture app, int id) =>
            ((reHouseApiModel)Request(app, "GetHouse_DevList", new { id, page = 1, pageSize = 99999 }).Message).devs;

        /// <summary>Frees the devices the logged-in account owns.</summary>
        public static void Free(AppFixture app)
        {
            // Requests need a session, so nothing is freed while logged out.
            if (app.Phone.Top is LoginPage) return;
            // A null list counts as empty. Only rows whose userid equals the session's id are
            // deleted, so devices shared in from other accounts stay.
            foreach (var d in Devices(app) ?? new List<reDevsApiModel>())
                if (d.userid == int.Parse(UserSession.id)) Request(app, "DelDev", new ae<int>(d.id));
        }

        /// <summary>
        /// Entries look like "Toast: text"; the 7-character prefix is cut off. UserDialogs.Shown is
        /// locked here as at every other access.
        /// </summary>
        public static List<string> Toasts() { lock (UserDialogs.Shown) return UserDialogs.Shown.Where(s => s.StartsWith("Toast: ")).Select(s => s.Substring(7)).ToList(); }
    }

    [Collection("app")]
    public class DeviceTests : IDisposable
    {
        readonly AppFixture app;
        Phone Phone => app.Phone;

        public DeviceTests(AppFixture app)
        {
            this.app = app;
            // Cleared so Toasts only sees messages from this test.
            lock (UserDialogs.Shown) UserDialogs.Shown.Clear();
        }

        public void Dispose() => Owned.Free(app);

        /// <summary>
        /// Tab 2 holds the management pages; the sub-tab is chosen by its visible text.
        /// </summary>
        void Manage(string subTab)
        {
            Phone.Tab(2);
            Phone.Tap(subTab);
        }

        [Fact]
        public void DevicesTabListsDevicesAndGroups()
        {
            // The setup adds an empty group "Lobby" so the group list has one row. Rows render as
            // "index: name".
            var (_, devs) = Owned.Account(app, 1, d => Owned.Group(app, "Lobby", new reDevsApiModel[0]));
            Manage(AppResources.Language_Device);
            Assert.Contains(devs[0].name, Phone.Screen());
            Manage(AppResources.Language_Clusters);
            Phone.Pull("listHouse");
            Assert.Contains("0: Lobby", Phone.Screen());
        }

        [Fact]
        public void ScanningAnUnownedDeviceAddsItOnce()
        {
            string qr = null;
            // Zero devices, but because a setup is given the account still logs in again after
            // FreeQr.
            Owned.Account(app, 0, _ => qr = Owned.FreeQr(app));
            Manage(AppResources.Language_Device);
            Phone.Tap("toolbarShopList");
            Phone.Scan(qr);

            Assert.Contains(AppResources.Language_AddSuccess, Owned.Toasts());
            Assert.IsType<DeviceListPage>(Phone.Top);
            // The stand-in's device reports its state before the reply: still one row.
            Assert.Contains("[list listDevice] 1 items", Phone.Screen());
            Assert.Equal(qr, Owned.Devices(app).Single().udid);
        }

        [Fact]
        public void EditPageShowsTheQrAndRenames()
        {
            var (_, devs) = Owned.Account(app, 1);
            Manage(AppResources.Language_Device);
            Phone.TapItem("listDevice", 0);
            Assert.Contains("[qr code] " + devs[0].udid, Phone.Screen());

            Phone.Enter("#0", "Window");
            Phone.Tap("submit1");
            Assert.Contains(AppResources.Language_SaveSuccess, Owned.Toasts());
            Assert.Contains("0: Window", Phone.Screen());
            Assert.Equal("Window", Owned.Devices(app).Single().name);
        }

        [Fact]
        public void DeletingADeviceFreesItAndEmptiesHome()
        {
            // A shortcut to the device is made first, so deleting the device must also remove its
            // Home tile.
            Owned.Account(app, 1, d => Owned.Request(app, "AddShortcut", new { Type = 0, DeviceId = d[0].id, Name = d[0].name }));
            var home = AccountTests.Tab<HomePageViewModel>(app, 0);
            // Counters are updated asynchronously, so they are polled rather than read once.
            Assert.True(Phone.WaitFor(() => home.DevSum == 1 && home.DeviceList.Count == 1));
            Manage(AppResources.Language_Device);
            Phone.Swipe("listDevice", 0, AppResources.Language_Delete);

            Assert.Contains(AppResources.Language_DeleteSuccess, Owned.Toasts());
            Assert.Contains("[list listDevice] 0 items", Phone.Screen());
            Assert.Empty(Owned.Devices(app));
            Assert.True(Phone.WaitFor(() => home.DevSum == 0 && home.OnLine == 0), "counts follow the emptied list");
            // The device's shortcut went with it: Home shows no tile, also after a pull.
            Phone.Tab(0);
            Phone.Pull("FlowListView");
            Assert.Contains("[list FlowListView] 0 items", Phone.Screen());
        }

        [Fact]
        public void DeletingAGroupFirstTellsItsDevicesToDropItsFiles()
        {
            // Two devices go into one group and one file is added to it. Deleting the group must
            // make both devices answer a FileModify frame.
            Owned.Account(app, 2, devs =>
            {
                int id = Owned.Group(app, "Hall", devs);
                Owned.Request(app, "AddFile", new { houseid = id, playorder = 1, playcount = 1, file = new { filename = "a.mp4", filepath = "media/a.mp4", filetype = 2 } });
            });
            var answered = new HashSet<int>();
            // Source ids are kept in a set, so repeated answers from one device still count once.
            MessagingCenter.Subscribe<wsConnect, wsMessage_Feedback>(this, "FileModify", (s, f) => { lock (answered) answered.Add(f.head.sourceid); });
            try
            {
                Manage(AppResources.Language_Clusters);
                Phone.Pull("listHouse");
                Phone.Swipe("listHouse", 0, AppResources.Language_Delete);

                Assert.True(Phone.WaitFor(() => { lock (answered) return answered.Count == 2; }), "each device answers its file-modify frame");
                Assert.Contains(AppResources.Language_DeleteSuccess, Owned.Toasts());
                Assert.Contains("[list listHouse] 0 items", Phone.Screen());
                Assert.Empty(Owned.Groups(app));
            }
            finally { MessagingCenter.Unsubscribe<wsConnect, wsMessage_Feedback>(this, "FileModify"); }
        }

        /// <summary>
        /// Opens the new-group page. For each row it taps Add1 and picks that row of the device
        /// list.
        /// </summary>
        void NewGroupWith(params int[] rows)
        {
            Manage(AppResources.Language_Clusters);
            Phone.Tap("toolbarShopList");
            foreach (int row in rows)
            {
                Phone.Tap(AppResources.Language_Add1);
                Phone.TapItem("listDevice", row);
            }
        }

        [Fact]
        public void GroupIsCreatedFromTwoDevices()
        {
            Owned.Account(app, 2);
            NewGroupWith(0, 1);
            Phone.Enter("#0", "Hall");
            Phone.Tap(AppResources.Language_Complete);

            Assert.Contains(AppResources.Language_AddClustersSuccessful, Owned.Toasts());
            Assert.Contains("0: Hall", Phone.Screen());
            var house = Owned.Groups(app).Single();
            Assert.Equal(2, Owned.GroupDevices(app, house.id).Count);
        }

        [Fact]
        public void GroupNeedsANameAndTwoDevicesAndIsUndoneWhenADeviceFails()
        {
            var (_, devs) = Owned.Account(app, 2);
            // The sequence is: one device and no name gives the name toast; with a name, the
            // two-device toast; then the second device is added.
            NewGroupWith(0);
            Phone.Tap(AppResources.Language_Complete);
            Assert.Contains(AppResources.Language_ClustersNameNotNull, Owned.Toasts());
            Phone.Enter("#0", "Hall");
            Phone.Tap(AppResources.Language_Complete);
            Assert.Contains(AppResources.Language_AddAtLeastTwoDevices, Owned.Toasts());

            Phone.Tap(AppResources.Language_Add1);
            Phone.TapItem("listDevice", 1);
            // The device is deleted on the server after it was picked, so adding it fails on
            // Complete. The page stays and no group may be left behind.
            Owned.Request(app, "DelDev", new ae<int>(devs[1].id));   // released meanwhile from another phone
            Phone.Tap(AppResources.Language_Complete);

            Assert.IsType<HouseEditPage>(Phone.Top);
            Assert.Empty(Owned.Groups(app));
        }

        /// <summary>
        /// Creates devices in total, puts the first inGroup into "Hall", and opens that group's
        /// edit page.
        /// </summary>
        void OpenGroup(int devices, int inGroup)
        {
            Owned.Account(app, devices, devs => Owned.Group(app, "Hall", devs.Take(inGroup)));
            Manage(AppResources.Language_Clusters);
            Phone.Pull("listHouse");
            Phone.TapItem("listHouse", 0);
            Assert.IsType<HouseEditPage>(Phone.Top);
        }

        /// <summary>
        /// Single throws unless exactly one group exists.
        /// </summary>
        int GroupId => Owned.Groups(app).Single().id;

        [Fact]
        public void GroupIsShownAndRenamed()
        {
            OpenGroup(2, 2);
            Assert.Contains("[list ] 2 items", Phone.Screen());
            Phone.Enter("#0", "Big hall");
            Phone.Tap(AppResources.Language_Complete);

            Assert.Contains(AppResources.Language_EditClustersSuccessful, Owned.Toasts());
            Assert.Contains("0: Big hall", Phone.Screen());
            Assert.Equal("Big hall", Owned.Groups(app).Single().name);
        }

        [Fact]
        public void DeviceIsAddedToAGroup()
        {
            OpenGroup(3, 2);
            Phone.Tap(AppResources.Language_Add1);
            // Row 2 of the pick list; the group must then hold three devices.
            Phone.TapItem("listDevice", 2);

            Assert.IsType<HouseEditPage>(Phone.Top);
            Assert.Contains("[list ] 3 items", Phone.Screen());
            Assert.Equal(3, Owned.GroupDevices(app, GroupId).Count);
        }

        [Fact]
        public void DeviceIsRemovedFromAGroup()
        {
            OpenGroup(2, 2);
            // "#0" is the first list on the page, the unnamed member list shown as "[list ]".
            Phone.Swipe("#0", 0, AppResources.Language_Delete);

            Assert.Contains("[list ] 1 items", Phone.Screen());
            Assert.Single(Owned.GroupDevices(app, GroupId));
        }
    }
}
