/*
 * Drives the app's device schedule pages end to end against the test server, checking both what
 * the list shows and what the server stores. Each test gets a new account that owns one device.
 * Helpers open the schedule list, fill in the details page and read the stored schedules back
 * through the app's own request layer. The server keeps times at UTC+8 while the app shows local
 * time, so two tests run under a fixed TZ to pin down that conversion and the weekday shift it can
 * cause. Dispose gives the device back so later tests can claim it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.ViewModel;

namespace ZendeTix.Tests
{
    /// <summary>
    /// Tests in the shared "app" collection do not run in parallel with one another, so these tests
    /// never use the phone and server at the same time as another class in that collection.
    /// </summary>
    [Collection("app")]
    public class ScheduleTests : IDisposable
    {
        readonly AppFixture app;
        readonly reDevsApiModel device;

        /// <summary>A fresh account that owns one device, logged in.</summary>
        public ScheduleTests(AppFixture app)
        {
            this.app = app;
            var account = app.NewAccount();
            app.LogIn(account);
            // TakeDevices scans QR codes only until it has the requested count, because Take stops
            // the lazy query. A scan the server refuses gives null through `as` and is dropped.
            // Index 0 throws if no unowned device was left.
            device = Requests.TakeDevices(app, 1)[0];
            app.LogIn(account);
        }

        /// <summary>
        /// Deletes the devices owned by the logged-in account, including any a test left behind, so
        /// they return to the server's pool.
        /// </summary>
        public void Dispose() => Requests.Release(app);

        void OpenSchedules()
        {
            // The first row on tab 1 is the device taken in the constructor, since the account
            // owns no other device.
            app.Phone.Tab(1);
            app.Phone.TapItem("listDevice", 0);
            app.Phone.Tap(AppResources.Language_TimeSet);
            Assert.IsType<PeriodTimeListPage>(app.Phone.Top);
        }

        /// <summary>On the details page: start and end time, weekdays (0 Monday .. 6 Sunday), Save.</summary>
        void Fill(int startHour, int startMin, int endHour, int endMin, params int[] weekRows)
        {
            app.Phone.Pick("#0", startHour);
            app.Phone.Pick("#1", startMin);
            app.Phone.Pick("#2", endHour);
            app.Phone.Pick("#3", endMin);
            // Without weekday rows the Repeat page is not opened, so weekdays already chosen on
            // the page stay as they are. Each row tap toggles, so naming a row that is already on
            // turns it off.
            if (weekRows.Length > 0)
            {
                app.Phone.Tap(AppResources.Language_Repeat);
                foreach (var row in weekRows) app.Phone.ToggleInItem("#0", row);
                app.Phone.Back();
            }
            // If Save is refused, the details page stays open, and the last test relies on that.
            app.Phone.Tap(AppResources.Language_Save);
        }

        /// <summary>
        /// Reads page 1, with up to 999 rows, of this device's schedules straight from the server,
        /// without going through the list page.
        /// </summary>
        List<reDevsAndTimeApiModel> Stored() =>
            (List<reDevsAndTimeApiModel>)Requests.Send(app, "GetDevPeriodTimeList", new GetDevPeriodTimeListParam(device.id, 1, 999)).Message;

        /// <summary>
        /// Clearing the cached data makes TimeZoneInfo.Local read TZ again. The finally block
        /// restores the old value even when an assertion throws; passing null removes the variable.
        /// </summary>
        static void InZone(string zone, Action test)
        {
            var before = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
            try { test(); }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", before);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void ListShowsServerTimesInLocalTimeWithWeekdayNames() => InZone("Asia/Kolkata", () =>
        {
            // The server keeps UTC+8: 11:30-20:30 there is 09:00-18:00 at +05:30.
            Requests.Send(app, "AddPeriodTime", new { devid = device.id, mergeid = 0, houseid = 0, listWeek = new[] { new { week = 1 }, new { week = 7 } },
                beginTime = "2024-03-04T11:30:00", endTime = "2024-03-04T20:30:00", id = 0 });
            OpenSchedules();
            // Weekdays 1 and 7 on the server appear as Mon and Sun in the row's last column.
            Assert.Contains("0: 09:00 (#FF333333) | - | 18:00 (#FF333333) | Mon,Sun (#FF888888)", app.Phone.Screen());
            // The duplicate check reads the same list with the long names.
            var details = app.Phone.Main(() => new PeriodTimeDetailsViewModel(new reDevsAndTimeApiModel { devid = device.id }));
            // GetPeriodTimeList runs on a pool thread while the test blocks for its result. It
            // returns the single schedule with full weekday names.
            Assert.Equal("Monday,Sunday", Task.Run(() => details.GetPeriodTimeList()).Result.Single().week);
        });

        [Fact]
        public void AddAndEditStoreTheLocalTimeAsUtcPlus8() => InZone("Pacific/Marquesas", () =>
        {
            // -09:30: local 09:30 is 03:00 the next day at UTC+8, so Mon and Wed are stored as Tue and Thu.
            OpenSchedules();
            // This toolbar item opens the details page for a new schedule.
            app.Phone.Tap("toolbarShopList");
            // Rows 0 and 2 are Monday and Wednesday.
            Fill(9, 30, 18, 0, 0, 2);
            Assert.Contains("Toast: " + AppResources.Language_AddSuccess, Acr.UserDialogs.UserDialogs.Shown);
            Assert.Contains("0: 09:30 (#FF333333) | - | 18:00 (#FF333333) | Mon,Wed (#FF888888)", app.Phone.Screen());
            var stored = Stored().Single();
            // Start 09:30 at -09:30 is 19:00 UTC, which is 03:00 at UTC+8 the next day. End 18:00
            // is 03:30 UTC the next day, which is 11:30 at UTC+8.
            Assert.Equal((new TimeSpan(3, 0, 0), new TimeSpan(11, 30, 0)), (stored.starttime.TimeOfDay, stored.endtime.TimeOfDay));
            // Server weekdays run from 1 (Monday) to 7 (Sunday), so the one-day shift turns Mon
            // (1) and Wed (3) into 2 and 4.
            Assert.Equal(new byte[] { 2, 4 }, stored.devsandweek.Select(w => w.week));

            // Opening the stored row must shift the weekdays back, so the page shows Mon,Wed
            // again.
            app.Phone.TapItem("listPeriodTime", 0);
            Assert.Equal("Mon,Wed", app.Phone.Main(() => ((PeriodTimeDetailsViewModel)app.Phone.Top.BindingContext).Week));
            // Only the end time changes. The weekdays loaded from the stored row are saved again
            // and must stay shifted, as 2 and 4.
            Fill(9, 30, 20, 15);
            Assert.Contains("0: 09:30 (#FF333333) | - | 20:15 (#FF333333) | Mon,Wed (#FF888888)", app.Phone.Screen());
            // 20:15 at -09:30 is 05:45 UTC the next day, which is 13:45 at UTC+8.
            Assert.Equal(new TimeSpan(13, 45, 0), Stored().Single().endtime.TimeOfDay);
            Assert.Equal(new byte[] { 2, 4 }, Stored().Single().devsandweek.Select(w => w.week));
        });

        [Fact]
        public void DeletingTheLastScheduleEmptiesTheList()
        {
            OpenSchedules();
            app.Phone.Tap("toolbarShopList");
            // Row 4 is Friday.
            Fill(8, 0, 9, 0, 4);
            app.Phone.Swipe("listPeriodTime", 0, AppResources.Language_Delete);
            // The test polls the view model until its count reaches zero, instead of reading it
            // once.
            Assert.True(app.Phone.WaitFor(() => ((PeriodTimeListViewModel)app.Phone.Top.BindingContext).DataList.Count == 0));
            Assert.Empty(Stored());
        }

        [Fact]
        public void SaveRefusesEqualTimesNoWeekdayAndADuplicateStoredOnAnotherDay()
        {
            // The same slot, saved a week ago (dates carry over to the server).
            var offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            // This is 10:00 local time a week ago: subtracting the local offset gives UTC, and
            // adding 8 hours gives server time. Week 2 below is Tuesday, which matches row 1 on
            // the page.
            var begin = DateTime.Today.AddDays(-7).AddHours(10) - offset + TimeSpan.FromHours(8);
            Requests.Send(app, "AddPeriodTime", new { devid = device.id, mergeid = 0, houseid = 0, listWeek = new[] { new { week = 2 } },
                beginTime = begin.ToString("s"), endTime = begin.AddHours(1).ToString("s"), id = 0 });
            OpenSchedules();
            app.Phone.Tap("toolbarShopList");
            // A start equal to the end is refused first, and row 1 is left toggled on.
            Fill(10, 0, 10, 0, 1);
            Assert.Contains("Toast: " + AppResources.Language_KSSJJSSJ, Acr.UserDialogs.UserDialogs.Shown);
            // Toggling row 1 again clears the only weekday, so the next save fails because no
            // weekday is chosen.
            app.Phone.Tap(AppResources.Language_Repeat);
            app.Phone.ToggleInItem("#0", 1);
            app.Phone.Back();
            Fill(10, 0, 11, 0);
            Assert.Contains("Toast: " + AppResources.Language_ChooseTime, Acr.UserDialogs.UserDialogs.Shown);
            // Tuesday 10:00–11:00 matches the stored slot even though its date is a week old. The
            // save is refused as a duplicate and nothing new is stored.
            Fill(10, 0, 11, 0, 1);
            Assert.Contains("Toast: " + AppResources.Language_TimeRepeatsItself, Acr.UserDialogs.UserDialogs.Shown);
            Assert.IsType<PeriodTimeDetailsPage>(app.Phone.Top);
            Assert.Single(Stored());
        }
    }

    /// <summary>The app's own requests, for test set-up and for reading what the server holds.</summary>
    static class Requests
    {
        /// <summary>
        /// Runs BusinessService.Request on a pool thread and waits for it inside app.Phone.Main. It
        /// returns the raw ServiceResponse, so callers cast Message themselves.
        /// </summary>
        public static Core.Service.ServiceResponse Send(AppFixture app, string name, object body) =>
            app.Phone.Main(() => Task.Run(() => BusinessService.Request(name, body)).Result);

        /// <summary>Unowned devices the logged-in account adds, as scanning their QR does (ScanAddDev).</summary>
        public static List<reDevsApiModel> TakeDevices(AppFixture app, int count) =>
            app.Server.DeviceQrCodes.Select(qr => Send(app, "ScanAddDev", new ad<string>(qr)).Message as reDevsApiModel)
                .Where(d => d != null).Take(count).ToList();

        /// <summary>Gives the logged-in account's devices back to the server's unowned ones.</summary>
        public static void Release(AppFixture app)
        {
            // Lists up to 999 devices and deletes only those whose owner id, as text, equals the
            // session's user id. Devices owned by other accounts are left alone.
            foreach (var d in (List<reDevsApiModel>)Send(app, "GetDevList", new { iPageIndex = 1, iPageSize = 999 }).Message)
                if (d.userid.ToString() == UserSession.id) Send(app, "DelDev", new ae<int>(d.id));
        }
    }
}
