/*
 * Exercises the Control tab through the phone: device and group lists; a device's power,
 * day/night, restart and memory state; playlists with upload, play, reorder, edit and delete; and
 * wall shortcuts. Each test makes a fresh account that owns devices taken from the server's QR
 * pool, then logs in again so the app loads them. It then acts in the UI and waits on the device
 * states in BaseDB.devList that the server pushes back. Dialog and toast checks count only entries
 * recorded after an index taken before the action. Dispose resets and unbinds every owned device,
 * so the pool is free for the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.ViewModel;
using Dialogs = Acr.UserDialogs.UserDialogs;
using Toast = Android.Widget.Toast;

namespace ZendeTix.Tests
{
    /// <summary>The Control tab, playlists, media upload and live control of devices, groups and walls.</summary>
    [Collection("app")]
    public class ControlTests : IDisposable
    {
        readonly AppFixture app;
        /// <summary>
        /// Devices bound by this test instance; xUnit builds one instance per test, so Dispose
        /// resets exactly these.
        /// </summary>
        readonly List<reDevsApiModel> devices = new List<reDevsApiModel>();
        public ControlTests(AppFixture app) => this.app = app;

        // ---- setup: a fresh account owning devices scanned from the unowned QR codes ----

        object Request(string name, object body) =>
            app.Phone.Main(() => Task.Run(() => BusinessService.Request(name, body)).Result.Message);

        /// <summary>
        /// Scans the pool's QR codes in order and keeps the first count that bind. Codes another
        /// account holds give no reDevsApiModel and are skipped, and once count is reached the
        /// &amp;&amp; stops further scans. For example, count 2 over [held, B, C, D] binds B and C.
        /// The assertion fails if the pool has too few free devices.
        /// </summary>
        string Account(int count)
        {
            var account = app.NewAccount();
            app.LogIn(account);
            foreach (var qr in app.Server.DeviceQrCodes)
                if (devices.Count < count && Request("ScanAddDev", new ad<string>(qr)) is reDevsApiModel d) devices.Add(d);
            Assert.Equal(count, devices.Count);
            return account;
        }

        void Group(params reDevsApiModel[] members)
        {
            // Each fresh account has only this one group, named Hall, which OpenGroup and the
            // Clusters list rely on.
            var house = (reHouseBaseApiModel)Request("AddHouse", new { name = "Hall", local = "" });
            foreach (var d in members) Request("AddDevToHouse", new { udid = d.udid, houseid = house.id });
        }

        /// <summary>
        /// Builds a wall with the members placed left to right in row 1, then a type 1 shortcut to
        /// it, which the tests then open as FlowListView's first item. Returns the wall id so the
        /// opened page can be compared with it.
        /// </summary>
        int WallShortcut(params reDevsApiModel[] members)
        {
            var wall = (reMergeBaseApiModel)Request("AddMerge", new { name = "Wall", width = 1, height = 1 });
            for (int i = 0; i < members.Length; i++)
                Request("AddDevToMerge", new { mergeid = wall.id, devid = members[i].id, row = 1, column = i + 1 });
            Request("AddShortcut", new { Type = 1, DeviceId = wall.id, Name = "Wall" });
            return wall.id;
        }

        /// <summary>The devices go back online, with room, on and in day mode, and unowned.</summary>
        public void Dispose()
        {
            // A test that failed partway may have left the phone declining dialogs.
            app.Phone.Answer = _ => true;
            // UserSession.id is null after a logout, and 0 is then sent as the user.
            int uid = app.Phone.Main(() => int.Parse(UserSession.id ?? "0"));
            foreach (var d in devices)
            {
                app.Server.SetDeviceOnline(d.udid, true);
                app.Server.SetDeviceMemoryFull(d.udid, false);
                // Power on is sent first, and brightness 9 only if that returned true; both block
                // on the main thread.
                app.Phone.Main(() => wsOperation.Ws_ControlDeviceOpen(uid, 0, d.id, true).Result && wsOperation.Ws_ControlDeviceBrightness(uid, 0, d.id, 9).Result);
                // The wait's result is not checked, so a device that does not report within 3000
                // is still unbound.
                app.Phone.WaitFor(() => State(d) is DevStateModel s && s.Open && s.Brightness == 9, 3000);
                Request("DelDev", new ae<int>(d.id));
            }
        }

        // ---- what the app holds and shows ----

        static DevStateModel State(reDevsApiModel d) => BaseDB.devList?.FirstOrDefault(x => x.id == d.id)?.State;

        /// <summary>
        /// Reads the top page first, then casts its BindingContext on the main thread; a context of
        /// another type throws InvalidCastException.
        /// </summary>
        T ViewModel<T>() { var page = app.Phone.Top; return app.Phone.Main(() => (T)page.BindingContext); }

        /// <summary>The page on top, once its first load is done.</summary>
        T Loaded<T>() where T : ViewModelBase
        {
            var vm = ViewModel<T>();
            Assert.True(app.Phone.WaitFor(() => !vm.IsBusy));
            return vm;
        }

        /// <summary>
        /// Takes the same lock as Shown; the count marks where the next action's entries begin.
        /// </summary>
        static int Count(List<string> shown) { lock (shown) return shown.Count; }

        /// <summary>
        /// Waits for text only among the entries after from; for example, from 5 skips the first
        /// five, so an earlier identical message cannot satisfy the check.
        /// </summary>
        bool Shown(List<string> shown, int from, string text) =>
            app.Phone.WaitFor(() => { lock (shown) return shown.Skip(from).Contains(text); });

        // ---- what the user does ----

        ControlDeviceDetailsViewModel OpenDevice(int index)
        {
            app.Phone.Tab(1);
            app.Phone.Tap(AppResources.Language_Device);
            // Waits until every owned device has a state in BaseDB.devList, so the rows exist
            // before one is tapped by index.
            Assert.True(app.Phone.WaitFor(() => devices.All(d => State(d) != null)));
            app.Phone.TapItem("listDevice", index);
            Assert.IsType<ControlDeviceDetailsPage>(app.Phone.Top);
            return Loaded<ControlDeviceDetailsViewModel>();
        }

        ControlHouseDetailsViewModel OpenGroup()
        {
            app.Phone.Tab(1);
            app.Phone.Tap(AppResources.Language_Clusters);
            var list = ViewModel<ControlListViewModel>();
            // Pulls to refresh, then waits for the single group this account has.
            app.Phone.Pull("listHouse");
            Assert.True(app.Phone.WaitFor(() => list.HouseList.Count == 1));
            app.Phone.TapItem("listHouse", 0);
            Assert.IsType<ControlHouseDetailsPage>(app.Phone.Top);
            return Loaded<ControlHouseDetailsViewModel>();
        }

        static string NewVideo()
        {
            // Writes 16 random bytes from a GUID under a .mp4 name; it is not a real video, but
            // its content is unique, so a download can be compared with the exact file uploaded.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp4");
            File.WriteAllBytes(path, Guid.NewGuid().ToByteArray());
            return path;
        }

        void AddVideo()
        {
            // Works from a device, group or wall page: it queues the file for the media picker,
            // selects it, saves, and waits only until the file page closes, so callers wait for
            // the playlist themselves.
            app.Phone.Tap(AppResources.Language_Add1);
            app.Phone.PickMedia(NewVideo());
            app.Phone.Tap("selectVideo");
            app.Phone.Tap("save");
            Assert.True(app.Phone.WaitFor(() => !(app.Phone.Top is ControlDeviceDetailsFilePage)));
        }

        void Remove(int row)
        {
            app.Phone.TapInItem("listFile", row, "delete11");
        }

        // ---- control, playlists and walls ----

        [Fact]
        public void ControlTabListsDevicesAndGroupsInTheirOnlineColour()
        {
            var account = Account(2);
            Group(devices[0]);
            app.LogIn(account);
            app.Phone.Tab(1);
            app.Phone.Tap(AppResources.Language_Device);
            var list = ViewModel<ControlListViewModel>();
            // Rows are prefixed with their index, so devices[1], bound second, is expected in row
            // 1.
            Assert.Contains("1: " + devices[1].name, app.Phone.Screen());
            // #333333 is the colour of an online device; it turns grey when that device goes
            // offline, while the other device keeps its colour.
            Assert.True(app.Phone.WaitFor(() => list.DataList.All(d => d.OnLineColor == Color.FromHex("#333333"))));

            app.Server.SetDeviceOnline(devices[1].udid, false);
            Assert.True(app.Phone.WaitFor(() => list.DataList[1].OnLineColor == Color.Gray && list.DataList[0].OnLineColor != Color.Gray));

            app.Phone.Tap(AppResources.Language_Clusters);
            app.Phone.Pull("listHouse");
            // The group made by request before login appears as row 0 after a pull.
            Assert.Contains("0: Hall", app.Phone.Screen());
        }

        [Fact]
        public void DevicePageShowsTheDeviceStateAndFollowsItsOwnPushes()
        {
            var account = Account(2);
            app.LogIn(account);
            var vm = OpenDevice(0);
            var power = app.Phone.Find<Switch>("Switch");
            Assert.True(app.Phone.Main(() => power.IsToggled && power.IsEnabled));
            // The screen marks a picker's chosen option with * and its index, here 0 for daytime.
            Assert.Contains("*0 " + AppResources.Language_Daytime, app.Phone.Screen());

            app.Phone.Toggle("Switch");
            app.Phone.Pick("DayAndNight", 1);
            Assert.True(app.Phone.WaitFor(() => State(devices[0]) is DevStateModel s && !s.Open && s.Brightness == 7), "the switch and Night reach the device");

            app.Server.SetDeviceOnline(devices[1].udid, false);
            Assert.True(app.Phone.WaitFor(() => State(devices[1]).IsOnline == false));
            // Another device going offline must leave this page's controls alone; only a push for
            // its own device disables them.
            Assert.True(app.Phone.Main(() => power.IsEnabled));

            app.Server.SetDeviceOnline(devices[0].udid, false);
            Assert.True(app.Phone.WaitFor(() => !power.IsEnabled && !vm.DayNightEnabled));
        }

        [Fact]
        public void FullDeviceShowsTheMemoryNoteAndRefusesNewVideo()
        {
            var account = Account(1);
            app.LogIn(account);
            var vm = OpenDevice(0);
            app.Server.SetDeviceMemoryFull(devices[0].udid, true);
            // The note is the space message in brackets, and it goes back to empty once memory
            // frees up.
            Assert.True(app.Phone.WaitFor(() => vm.MemoryFull == $"({AppResources.Language_InsufficientDeviceSpace})"));
            Assert.Contains(vm.MemoryFull, app.Phone.Screen());

            int from = Count(Dialogs.Shown);
            app.Phone.Tap(AppResources.Language_Add1);
            // Add is refused with a toast before any file page opens.
            Assert.True(Shown(Dialogs.Shown, from, "Toast: " + AppResources.Language_InsufficientDeviceSpaceToAddVideo));
            Assert.IsType<ControlDeviceDetailsPage>(app.Phone.Top);

            app.Server.SetDeviceMemoryFull(devices[0].udid, false);
            Assert.True(app.Phone.WaitFor(() => vm.MemoryFull == ""));
        }

        [Fact]
        public void PlaylistShowsItsFilesAndTheDeviceFetchingThem()
        {
            var account = Account(1);
            app.LogIn(account);
            var vm = OpenDevice(0);
            // While the device is offline the new entry stays hidden at 0%; once the device is
            // online, the same item object must update to 100% and show.
            app.Server.SetDeviceOnline(devices[0].udid, false);
            AddVideo();
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Count == 1 && vm.FileNumber == "1"));
            var file = app.Phone.Main(() => vm.DataList[0]);
            Assert.True(app.Phone.Main(() => file.hidden && file.percentage1 == "0%"));

            app.Server.SetDeviceOnline(devices[0].udid, true);
            Assert.True(app.Phone.WaitFor(() => !file.hidden && file.percentage1 == "100%"));
        }

        [Fact]
        public void RestartAsksFirstThenTheDeviceRestartsAndReports()
        {
            var account = Account(1);
            app.LogIn(account);
            var vm = OpenDevice(0);
            // Index before the restart; a declined confirmation must leave it unchanged.
            int index = app.Phone.Main(() => vm.DataModel.State.Index);
            int from = Count(Dialogs.Shown);
            app.Phone.Answer = _ => false;
            app.Phone.Tap("toolbarShopList");
            Assert.True(Shown(Dialogs.Shown, from, $"Confirm: {AppResources.Language_AppName} - {AppResources.Language_WhetherToRestartTheDevice}"));
            Assert.Equal(index, app.Phone.Main(() => vm.DataModel.State.Index));

            app.Phone.Answer = _ => true;
            app.Phone.Tap("toolbarShopList");
            // After a confirmed restart, the device's report must carry a ControlIndex one above
            // the earlier Index, with power on.
            Assert.True(app.Phone.WaitFor(() => vm.DataModel.State.ControlIndex == index + 1 && vm.DataModel.State.Open));
        }

        [Fact]
        public void PlayNowMarksTheFileTheDeviceReportsPlaying()
        {
            var account = Account(1);
            app.LogIn(account);
            var vm = OpenDevice(0);
            AddVideo();
            AddVideo();
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Count == 2));
            app.Phone.TapInItem("listFile", 1, "PlayVideo11");
            // The device's playing FileID must match row 1, and only that row is marked Play.
            Assert.True(app.Phone.WaitFor(() => vm.DataModel.State.FileID == vm.DataList[1].fileid && vm.DataList[1].Play && !vm.DataList[0].Play));
        }

        [Fact]
        public void MoveDownReordersThePlaylistAndTheDeviceConfirms()
        {
            var account = Account(1);
            app.LogIn(account);
            var vm = OpenDevice(0);
            AddVideo();
            AddVideo();
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Count == 2));
            var order = app.Phone.Main(() => vm.DataList.Select(f => f.fileid).ToList());
            // Device confirmations come as Android toasts, which are recorded apart from the app's
            // own dialog toasts.
            int from = Count(Toast.Shown);
            app.Phone.TapInItem("listFile", 0, "down11");
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Select(f => f.fileid).SequenceEqual(new[] { order[1], order[0] })));
            Assert.True(Shown(Toast.Shown, from, AppResources.Language_FileModifiedSuccessfully));
        }

        [Fact]
        public void RemoveEmptiesThePlaylistAndTheDeviceConfirms()
        {
            var account = Account(1);
            app.LogIn(account);
            var vm = OpenDevice(0);
            AddVideo();
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Count == 1));
            // Two starting points: the app's own delete toast lands in the dialog record, and the
            // device's confirmation in the Android toast record.
            int dialogs = Count(Dialogs.Shown), toasts = Count(Toast.Shown);
            Remove(0);
            Assert.True(Shown(Dialogs.Shown, dialogs, "Toast: " + AppResources.Language_DeleteSuccess));
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Count == 0 && vm.FileNumber == "0"));
            Assert.True(Shown(Toast.Shown, toasts, AppResources.Language_FileModifiedSuccessfully));
        }

        [Fact]
        public void AddVideoUploadsItAndSavesItToThePlaylist()
        {
            var account = Account(1);
            app.LogIn(account);
            var vm = OpenDevice(0);
            app.Phone.Tap(AppResources.Language_Add1);
            // from is taken once, so the later success check also scans the entries from the empty
            // save onward.
            int from = Count(Dialogs.Shown);
            app.Phone.Tap("save");
            Assert.True(Shown(Dialogs.Shown, from, "Toast: " + AppResources.Language_PleaseSelectFile));
            lock (Dialogs.Shown) Assert.DoesNotContain("Loading: " + AppResources.Language_InTheSave, Dialogs.Shown.Skip(from));   // nothing sent

            var video = NewVideo();
            app.Phone.PickMedia(video);
            app.Phone.Tap("selectVideo");
            app.Phone.Tap("save");
            Assert.True(Shown(Dialogs.Shown, from, "Toast: " + AppResources.Language_FileAddedSuccessfully));
            Assert.IsType<ControlDeviceDetailsPage>(app.Phone.Top);
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Count == 1));
            var url = app.Phone.Main(() => vm.DataList[0].file.tempfileurl);
            // The uploaded temporary file must download byte for byte equal to the picked one.
            Assert.Equal(File.ReadAllBytes(video), new HttpClient().GetByteArrayAsync(url).Result);
        }

        [Fact]
        public void EditingAFileSavesItsParametersAndReplacesItsVideo()
        {
            var account = Account(1);
            app.LogIn(account);
            var vm = OpenDevice(0);
            AddVideo();
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Count == 1));
            var old = app.Phone.Main(() => vm.DataList[0].fileid);
            // A null button taps the row itself, which opens the file page.
            app.Phone.TapInItem("listFile", 0, null);
            Assert.IsType<ControlDeviceDetailsFilePage>(app.Phone.Top);
            int from = Count(Dialogs.Shown);
            // Saving unchanged parameters still reports a modification.
            app.Phone.Tap("save");
            Assert.True(Shown(Dialogs.Shown, from, "Toast: " + AppResources.Language_FileModifiedSuccessfully));
            Assert.IsType<ControlDeviceDetailsPage>(app.Phone.Top);

            // Another video for the same entry: it plays the new upload, which the device fetches.
            app.Phone.TapInItem("listFile", 0, null);
            var video = NewVideo();
            app.Phone.PickMedia(video);
            app.Phone.Tap("selectVideo");
            app.Phone.Tap("save");
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Count == 1 && vm.DataList[0].fileid != old));
            // Asks the server for the device's list directly; Single proves the new video replaced
            // the entry rather than adding one, and percentage 100 shows the device fetched it.
            var entry = ((List<reFileAndDevsApiModel>)Request("GetDevFileList", new { devid = devices[0].id, pageindex = 1, pagesize = 99 })).Single();
            Assert.Equal((app.Phone.Main(() => vm.DataList[0].fileid), 100), (entry.fileid, entry.percentage));
            Assert.Equal(File.ReadAllBytes(video), new HttpClient().GetByteArrayAsync(app.Phone.Main(() => vm.DataList[0].file.tempfileurl)).Result);
        }

        [Fact]
        public void TimeSettingsOpensTheDeviceSchedules()
        {
            var account = Account(1);
            // The schedule is added by request before login, so the time page lists one entry.
            Request("AddPeriodTime", new { devid = devices[0].id, listWeek = new[] { new { week = 1 } }, beginTime = "2024-01-01 08:00:00", endTime = "2024-01-01 09:00:00" });
            app.LogIn(account);
            OpenDevice(0);
            app.Phone.Tap(AppResources.Language_TimeSet);
            Assert.IsType<PeriodTimeListPage>(app.Phone.Top);
            Assert.True(app.Phone.WaitFor(() => app.Phone.Screen().Contains("[list listPeriodTime] 1 items")));
        }

        [Fact]
        public void GroupOnOffDayNightAndRestartReachItsDevices()
        {
            var account = Account(2);
            Group(devices[0], devices[1]);
            app.LogIn(account);
            var vm = OpenGroup();
            app.Phone.Tap(AppResources.Language_OFF);
            // OFF and then ON must reach both members, and day/night becomes enabled once the
            // group is on.
            Assert.True(app.Phone.WaitFor(() => devices.All(d => !State(d).Open)));
            app.Phone.Tap(AppResources.Language_ON);
            Assert.True(app.Phone.WaitFor(() => devices.All(d => State(d).Open) && vm.DayNightEnabled));

            app.Phone.Pick("RadioGroup1", 1);
            Assert.True(app.Phone.WaitFor(() => devices.All(d => State(d).Brightness == 7)));
            Assert.Contains("*1 " + AppResources.Language_Night, app.Phone.Screen());

            // Report times are kept per device in the order of devices; after the group restart
            // each must be newer, which proves every member reported again.
            var reported = app.Phone.Main(() => devices.Select(d => State(d).UpdateStateTime).ToList());
            app.Phone.Tap("toolbarShopList");
            Assert.True(app.Phone.WaitFor(() => devices.Select((d, i) => State(d).UpdateStateTime > reported[i]).All(b => b)));
        }

        [Fact]
        public void GroupPlaylistAddsPlaysMovesAndRemovesFiles()
        {
            var account = Account(1);
            Group(devices[0]);
            app.LogIn(account);
            var vm = OpenGroup();
            AddVideo();
            AddVideo();
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Count == 2));
            var order = app.Phone.Main(() => vm.DataList.Select(f => f.fileid).ToList());

            app.Phone.Tap(AppResources.Language_ON);
            app.Phone.TapInItem("listFile", 1, "PlayVideo11");
            Assert.True(app.Phone.WaitFor(() => State(devices[0]).FileID == order[1] && vm.DataList[1].Play && !vm.DataList[0].Play));

            int toasts = Count(Toast.Shown);
            app.Phone.TapInItem("listFile", 0, "down11");
            // After the move the rows are [order[1], order[0]], so the first removal takes
            // order[1] and the second empties the list.
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Select(f => f.fileid).SequenceEqual(new[] { order[1], order[0] })));
            Assert.True(Shown(Toast.Shown, toasts, AppResources.Language_FileModifiedSuccessfully));

            Remove(0);
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Count == 1));
            Remove(0);
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Count == 0 && vm.FileNumber == "0"));
        }

        [Fact]
        public void WallShortcutShowsTheWallPlaylistAndTakesATiledVideo()
        {
            var account = Account(2);
            int wall = WallShortcut(devices[0], devices[1]);
            app.LogIn(account);
            app.Phone.TapInItem("FlowListView", 0, null);
            Assert.IsType<ControlDeviceDetailsPage>(app.Phone.Top);
            var vm = Loaded<ControlDeviceDetailsViewModel>();
            // The page opened from the shortcut carries the wall as its MergeModel.
            Assert.Equal(wall, app.Phone.Main(() => vm.MergeModel.id));

            AddVideo();
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Count == 1 && vm.DataList[0].mergeid == wall));
            var file = app.Phone.Main(() => vm.DataList[0].file);
            // The tile URL is filepath minus its last four characters plus _1-1.mp4; for example,
            // v/a.mp4 gives v/a_1-1.mp4, named for row 1, column 1, where devices[0] sits. A
            // non-empty download shows the server serves it.
            var tile = file.fileurl + file.filepath.Substring(0, file.filepath.Length - 4) + "_1-1.mp4";
            Assert.NotEmpty(new HttpClient().GetByteArrayAsync(tile).Result);

            Remove(0);
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Count == 0 && vm.FileNumber == "0"));
        }

        // ---- regressions ----

        [Fact]
        public void FetchProgressStillReachesADevicePageWhileAWallPageLives()
        {
            var account = Account(1);
            WallShortcut(devices[0]);
            app.LogIn(account);
            // Opens and leaves a wall page but keeps it referenced until GC.KeepAlive at the end,
            // so it stays alive while the device page waits for fetch progress.
            app.Phone.TapInItem("FlowListView", 0, null);
            var wallPage = app.Phone.Top;
            app.Phone.Back();

            var vm = OpenDevice(0);
            app.Server.SetDeviceOnline(devices[0].udid, false);
            AddVideo();
            Assert.True(app.Phone.WaitFor(() => vm.DataList.Count == 1));
            app.Server.SetDeviceOnline(devices[0].udid, true);
            // Progress must still reach the device page's entry while the wall page exists.
            Assert.True(app.Phone.WaitFor(() => vm.DataList[0].percentage1 == "100%" && !vm.DataList[0].hidden));
            GC.KeepAlive(wallPage);
        }
    }
}
