/*
 * Tests sending Wi-Fi credentials to devices from the Home tab's network configuration page:
 * picked one by one, by house and by splice wall. The server can mark a device offline to force a
 * failed answer, and WifiManager.Instance supplies the phone's current network. Results are read
 * from the page's view model counters and from the Android toast log. Dispose puts the devices
 * back online, clears the network info and releases them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Net.Wifi;
using Xunit;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.ViewModel;
using AndroidToast = Android.Widget.Toast;

namespace ZendeTix.Tests
{
    [Collection("app")]
    public class WifiTests : IDisposable
    {
        readonly AppFixture app;
        readonly List<reDevsApiModel> devices;

        /// <summary>A fresh account that owns two devices, logged in, on the Home tab.</summary>
        public WifiTests(AppFixture app)
        {
            this.app = app;
            app.LogIn(app.NewAccount());
            devices = Requests.TakeDevices(app, 2);
        }

        public void Dispose()
        {
            foreach (var d in devices) app.Server.SetDeviceOnline(d.udid, true);
            WifiManager.Instance.ConnectionInfo = null;
            Requests.Release(app);
        }

        /// <summary>
        /// Returns the page's view model so tests can poll its counters after the popup closes.
        /// </summary>
        SetNetworkConfigListViewModel OpenNetworkConfiguration()
        {
            app.Phone.Tab(0);
            app.Phone.Tap(AppResources.Language_SetNetworkingConfiguration);
            return app.Phone.Main(() => (SetNetworkConfigListViewModel)app.Phone.Top.BindingContext);
        }

        /// <summary>On the Wi-Fi popup: the network name (null: as it came) and password, then OK.</summary>
        void Send(string ssid, string password)
        {
            // A null name keeps what the popup filled in from the current network.
            if (ssid != null) app.Phone.Enter("UsernameEntry", ssid);
            app.Phone.Enter("PasswordEntry", password);
            app.Phone.Tap(AppResources.Language_Confirm);
        }

        /// <summary>
        /// This is the toast expected for one device: its MAC, a colon, then Success or Fail.
        /// </summary>
        static string Feedback(reDevsApiModel d, bool ok) => $"{d.mac}: {(ok ? AppResources.Language_Success : AppResources.Language_Fail)}";

        [Fact]
        public void WifiGoesToThePickedDevicesAndEachOneAnswers()
        {
            // The SSID is given in double quotes, and the popup must show it without them.
            WifiManager.Instance.ConnectionInfo = new WifiInfo { SSID = "\"Office-5G\"" };
            // Taking device 1 offline is what makes one of the two answers a failure.
            app.Server.SetDeviceOnline(devices[1].udid, false);
            var vm = OpenNetworkConfiguration();
            app.Phone.Tap(AppResources.Language_CheckAll);
            app.Phone.Tap(AppResources.Language_Configuration);
            Assert.Equal("Office-5G", app.Phone.Find<Xamarin.Forms.Entry>("UsernameEntry").Text);
            Send(null, "pass1234");

            // Waits until both answers are in. Settle then lets any late updates land before the
            // exact counts are compared.
            Assert.True(app.Phone.WaitFor(() => vm.CompleteCount >= 2));
            app.Phone.Settle();
            // One success, one failure and no timeout.
            Assert.Equal((1, 1, 0), (vm.SuccessfulCount, vm.FailedCount, vm.TimeoutCount));
            Assert.Contains(Feedback(devices[0], true), AndroidToast.Shown);
            Assert.Contains(Feedback(devices[1], false), AndroidToast.Shown);
        }

        [Fact]
        public void GroupsAndWallsGoOutAsTheirDevices()
        {
            var house = (reHouseBaseApiModel)Requests.Send(app, "AddHouse", new { name = "Lobby", local = "" }).Message;
            // Both devices join the house, and only device 1 goes on the 1-by-1 wall.
            foreach (var d in devices) Requests.Send(app, "AddDevToHouse", new { udid = d.udid, house_id = house.id });
            var wall = (reMergeBaseApiModel)Requests.Send(app, "AddMerge", new { name = "Wall", width = 1, height = 1, remarks = 0, userid = 0 }).Message;
            Requests.Send(app, "AddDevToMerge", new { main = true, x = 0, y = 0, row = 1, column = 1, devid = devices[1].id, devudid = devices[1].udid, mergeid = wall.id });
            var vm = OpenNetworkConfiguration();

            app.Phone.Tap(AppResources.Language_Clusters);
            app.Phone.TapInItem("listHouse", 0, null);
            app.Phone.Tap(AppResources.Language_Configuration);
            Send("Office-5G", "pass1234");
            // The house sends to both of its devices, giving two successes.
            Assert.True(app.Phone.WaitFor(() => vm.SuccessfulCount >= 2));

            app.Phone.Tap(AppResources.Language_Splicing);
            app.Phone.TapInItem("listMerge", 0, null);
            app.Phone.Tap(AppResources.Language_Configuration);
            Send("Office-5G", "pass1234");
            // The wall adds one more send, to device 1, bringing the total to three.
            Assert.True(app.Phone.WaitFor(() => vm.SuccessfulCount >= 3));
            app.Phone.Settle();
            Assert.Equal((3, 0), (vm.SuccessfulCount, vm.FailedCount));
        }

        [Fact]
        public void NothingGoesOutWithoutAPickOrWithABadNameOrPassword()
        {
            var vm = OpenNetworkConfiguration();
            app.Phone.Tap(AppResources.Language_Configuration);
            // With no device picked, the request is refused with a dialog toast.
            Assert.Equal("Toast: " + AppResources.Language_PleaseSelectDevice, Acr.UserDialogs.UserDialogs.Shown.Last());
            app.Phone.TapInItem("listDevice", 0, null);
            app.Phone.Tap(AppResources.Language_Configuration);
            // An empty password, a slash in the network name and a one-character password are each
            // refused with an Android toast, and the edit page stays open.
            foreach (var (ssid, password, text) in new[]
            {
                ("Office-5G", "", AppResources.Language_NetworkNameOrWIFIPasswordCannotBeEmpty),
                ("Office/5G", "pass1234", AppResources.Language_henchang123),
                ("Office-5G", "p", AppResources.Language_henchanga),
            })
            {
                Send(ssid, password);
                Assert.Equal(text, AndroidToast.Shown.Last());
                Assert.IsType<SetNetworkConfigEditPage>(app.Phone.Top);
            }
            app.Phone.Tap("CloseImage");
            // Closing the popup after the refusals leaves nothing sent.
            Assert.Equal(0, vm.CompleteCount);
        }
    }
}
