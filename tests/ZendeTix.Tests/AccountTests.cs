/*
 * Drives the login, registration, password recovery, profile, binding, QR code and log-out flows
 * through the phone. Each step is judged by the page on top, the recorded dialogs and toasts, and
 * the stored login info. Every test shares one running app and server, so each starts by logging
 * in or out and uses numbers and emails made unique for the run. Any test that changes the static
 * region puts it back in a finally block. Request, OwnDevice and Tab are static and take the
 * fixture, so they need no test instance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using ZendeTix.Server;
using ZendeTix.Shared;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Helpers.Settings;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.ViewModel;

namespace ZendeTix.Tests
{
    [Collection("app")]
    public class AccountTests
    {
        readonly AppFixture app;
        public AccountTests(AppFixture app) => this.app = app;
        static int next;
        /// <summary>
        /// Static so numbering runs across test instances, since xUnit makes a new instance per
        /// test; the server keeps accounts for the whole run. The first call gives "00001".
        /// </summary>
        static string Unique() => (++next).ToString("D5");

        /// <summary>
        /// Runs BusinessService.Request on the thread pool from inside Phone.Main and blocks for
        /// its result, then returns only the response's Message for the caller to cast.
        /// </summary>
        internal static object Request(AppFixture app, string name, object body) =>
            app.Phone.Main(() => Task.Run(() => BusinessService.Request(name, body)).Result).Message;

        /// <summary>Binds the first unowned device to the logged-in account, as the Devices tab's scanner does.</summary>
        internal static int OwnDevice(AppFixture app) =>
            app.Server.DeviceQrCodes.Select(qr => Request(app, "ScanAddDev", new ad<string>(qr)) as reDevsApiModel).First(d => d != null).id;

        /// <summary>
        /// Assumes the main page is a NavigationPage rooted at HomeTabbedPage and casts the indexed
        /// tab's BindingContext, so a wrong T throws; for example, index 1 gives
        /// ControlListViewModel.
        /// </summary>
        internal static T Tab<T>(AppFixture app, int index) =>
            app.Phone.Main(() => (T)((HomeTabbedPage)((NavigationPage)Application.Current.MainPage).RootPage).Children[index].BindingContext);

        /// <summary>
        /// Opens the profile list from the Me tab's phone-number row; the tab is switched without
        /// popping, so it must be at its root.
        /// </summary>
        void Profile()
        {
            app.Phone.Tab(3);
            app.Phone.Tap(AppResources.Language_PhoneNumber);
        }

        /// <summary>
        /// Searches every dialog and toast recorded so far, not only new ones; a dialog matches on
        /// a substring, a toast only as the exact "Toast: " entry.
        /// </summary>
        bool Said(string text) => app.Phone.Dialogs.Any(d => d.Contains(text)) || Acr.UserDialogs.UserDialogs.Shown.Contains("Toast: " + text);

        [Fact]
        public void LogInChecksTheFieldsBeforeAsking()
        {
            // Each submit is refused with its own message: first an empty number, then a
            // three-character password, then a password with a space; the login page stays on top
            // throughout.
            app.LogOut();
            app.Phone.Enter("#0", "");
            app.Phone.Tap("submit");
            Assert.True(Said(AppResources.Language_PhoneNumbersNotNull));
            app.Phone.Enter("#0", "13900000000");
            app.Phone.Enter("#1", "abc");
            app.Phone.Tap("submit");
            Assert.True(Said(AppResources.Language_PleaseEnterA616BitPassword));
            app.Phone.Enter("#1", "abc def");
            app.Phone.Tap("submit");
            Assert.True(Said(AppResources.Language_PleaseEnterANumberOrLetter));
            Assert.IsType<LoginPage>(app.Phone.Top);
        }

        [Fact]
        public void RegisterByPhoneInAChosenCountry()
        {
            app.LogOut();
            var number = "77009" + Unique();
            app.Phone.Tap("register_lab");
            app.Phone.Tap(AppResources.Language_CountryRegion);
            // Types a search into the country list and taps its first match; the chosen code then
            // shows in full-width brackets.
            app.Phone.Enter("#0", "United Kingdom");
            app.Phone.TapItem("listDevice", 0);
            try
            {
                Assert.Contains("（+44）", app.Phone.Screen());
                app.Phone.Enter("#0", number);
                app.Phone.Enter("#1", "secret1");
                app.Phone.Enter("#2", "secret1");
                app.Phone.Tap(AppResources.Language_GetCode);
                Assert.True(app.Phone.WaitFor(() => app.Phone.Screen().Contains(AppResources.Language_Wait)));
                app.Phone.Enter("#3", "111111");
                app.Phone.Tap("submit");
                Assert.True(Said(AppResources.Language_VerificationCodeError));
                // Codes are kept under the account key, which is the region code and number joined
                // by an underscore, as the stored login at the end also shows.
                app.Phone.Enter("#3", ServerHost.LastCode("44_" + number));
                app.Phone.Tap("submit");
                Assert.True(app.Phone.WaitFor(() => app.Phone.Top is HomePage));
                Assert.Equal("44_" + number, new UserInfo().GetLoginInfo().phonenumber);
            }
            finally
            {
                // The country pick changed the static session region, so China and 86 are put back
                // even if an assertion failed.
                UserSession.RegionName = AppResources.Language_RChina;
                UserSession.RegionNumber = "86";
            }
        }

        /// <summary>
        /// Fills in the email form and submits it without waiting, so each caller checks the
        /// outcome itself.
        /// </summary>
        void RegisterByEmail(string email)
        {
            app.LogOut();
            app.Phone.Tap("register_lab");
            app.Phone.Tap(AppResources.Language_EmailRegister);
            app.Phone.Enter("#0", email);
            app.Phone.Enter("#1", "secret1");
            app.Phone.Enter("#2", "secret1");
            app.Phone.Tap("submit1");
        }

        [Fact]
        public void RegisterByEmailLogsInAndRefusesATakenAddress()
        {
            var email = $"user{Unique()}@example.com";
            RegisterByEmail(email);
            Assert.True(app.Phone.WaitFor(() => app.Phone.Top is HomePage));
            Assert.Equal(email, UserSession.email);
            RegisterByEmail(email);
            Assert.True(Said(AppResources.Language_EmailIsExist));
            // A taken address leaves the form open; Back returns to the login page it was pushed
            // over, where the next LogOut expects to find it.
            Assert.IsType<RegisterPage1>(app.Phone.Top);
            app.Phone.Back();
        }

        [Fact]
        public void ForgotPasswordResetsItByCode()
        {
            var account = app.NewAccount();
            app.LogOut();
            app.Phone.Tap("register_lab1");
            app.Phone.Enter("#0", "13600000000");
            app.Phone.Tap(AppResources.Language_GetCode);
            Assert.True(Said(AppResources.Language_UserDoesNotExist));
            // The account is "86_139…"; the part after the underscore is what the number field
            // takes, and the region comes from the session.
            app.Phone.Enter("#0", account.Split('_')[1]);
            app.Phone.Tap(AppResources.Language_GetCode);
            app.Phone.Enter("#1", ServerHost.LastCode(account));
            app.Phone.Tap("submit");
            Assert.IsType<LoginPage>(app.Phone.Top);
            Assert.True(Said(AppResources.Language_MRMM));
            app.LogIn(account, ServerHost.LastCode(account)); // the new password, as the SMS gave it
        }

        [Fact]
        public void ProfileShowsTheAccountAndTakesANewNickname()
        {
            var account = app.NewAccount();
            app.LogIn(account);
            app.Phone.Tab(3);
            Assert.Contains(account, app.Phone.Screen());
            app.Phone.Tap(AppResources.Language_PhoneNumber);
            app.Phone.Tap(AppResources.Language_Names);
            app.Phone.Enter("#0", "Alice");
            app.Phone.Tap(AppResources.Language_Complete);
            // After Complete, the profile list shows the new nickname next to the account, and
            // after Back the Me tab shows it too.
            Assert.IsType<MyInfoListPage>(app.Phone.Top);
            Assert.Contains("Alice", app.Phone.Screen());
            Assert.Contains(account, app.Phone.Screen());
            app.Phone.Back();
            Assert.Contains("Alice", app.Phone.Screen());
        }

        [Fact]
        public void ChangePasswordChecksThenAsksForANewLogin()
        {
            // Creates a region-49 account and logs in under 49, so the stored login carries that
            // region while the session region goes back to 86.
            var account = app.NewAccount(region: "49");
            UserSession.RegionNumber = "49";
            app.LogIn(account);
            UserSession.RegionNumber = "86";   // as after a fresh start
            Profile();
            app.Phone.Tap(AppResources.Language_ChangePassword);
            void Change(string old, string pwd)
            {
                app.Phone.Enter("#0", old);
                app.Phone.Enter("#1", pwd);
                app.Phone.Enter("#2", pwd);
                app.Phone.Tap(AppResources.Language_Complete);
            }
            // Reusing the current password as the new one must be refused with the XMMJMM message.
            Change("secret1", "secret1");
            Assert.True(Said(AppResources.Language_XMMJMM));
            Change("wrong99", "newpass1"); // the server answers false
            Assert.True(Said(AppResources.Language_EditFailure));
            Assert.IsType<ChangePasswordPage>(app.Phone.Top);
            Change("secret1", "newpass1");
            Assert.IsType<LoginPage>(app.Phone.Top);
            try
            {
                // The stored number comes back with its own region, so it is sent once prefixed.
                Assert.Contains(AppResources.Language_RGermany + "（+49）", app.Phone.Screen());
                // Besides the region label, the number field must not show the raw "49_" key.
                Assert.DoesNotContain("49_", app.Phone.Screen());
                app.Phone.Enter("#1", "newpass1");
                app.Phone.Tap("submit");
                Assert.True(app.Phone.WaitFor(() => app.Phone.Top is HomePage));
            }
            finally
            {
                UserSession.RegionName = AppResources.Language_RChina;
                UserSession.RegionNumber = "86";
            }
        }

        [Fact]
        public void BindANewPhoneByCodeThenLogInWithIt()
        {
            app.LogIn(app.NewAccount());
            Profile();
            app.Phone.Tap(AppResources.Language_BindMobilePhoneNumbe);
            app.Phone.Tap(AppResources.Language_ChangePhoneNumber);
            // For example, "86_13600004000": Substring(3) drops "86_" for the field, while the
            // code is looked up under the full key.
            var phone = "86_136" + Unique() + "000";
            app.Phone.Enter("#0", phone.Substring(3));
            app.Phone.Tap(AppResources.Language_NextStep);
            app.Phone.Enter("#0", "111111");
            app.Phone.Tap(AppResources.Language_Complete);
            Assert.True(Said(AppResources.Language_VerificationCodeError));
            app.Phone.Enter("#0", ServerHost.LastCode(phone));
            app.Phone.Tap(AppResources.Language_Complete);
            Assert.IsType<LoginPage>(app.Phone.Top);
            // Binding returns the user to the login page with automatic login off, so the password
            // has to be typed again.
            Assert.False(new UserInfo().GetLoginInfo().AutoLogin);
            // The login page comes pre-filled with the new number.
            app.Phone.Enter("#1", "secret1");
            app.Phone.Tap("submit");
            Assert.True(app.Phone.WaitFor(() => app.Phone.Top is HomePage));
        }

        [Fact]
        public void BindAnEmailByCodeThenLogInWithIt()
        {
            app.LogIn(app.NewAccount());
            Profile();
            app.Phone.Tap(AppResources.Language_BindingEmail);
            var email = $"bind{Unique()}@example.com";
            app.Phone.Enter("#0", email);
            app.Phone.Tap(AppResources.Language_NextStep);
            // Email codes are kept under the address itself.
            app.Phone.Enter("#0", ServerHost.LastCode(email));
            app.Phone.Tap(AppResources.Language_Complete);
            Assert.IsType<LoginPage>(app.Phone.Top);
            Assert.False(new UserInfo().GetLoginInfo().AutoLogin);
            app.Phone.Enter("#0", email);
            app.Phone.Enter("#1", "secret1");
            app.Phone.Tap("submit");
            Assert.True(app.Phone.WaitFor(() => app.Phone.Top is HomePage));
        }

        [Fact]
        public void MyQrCodeIsTheAccountUdid()
        {
            app.LogIn(app.NewAccount());
            Profile();
            app.Phone.Tap(AppResources.Language_MyQR);
            var udid = new UserInfo().GetLoginInfo().udid;
            // The account's udid carries a ZTU- prefix, and the page draws it as a QR code, which
            // the screen text lists as "[qr code] " followed by the udid.
            Assert.StartsWith("ZTU-", udid);
            Assert.Contains("[qr code] " + udid, app.Phone.Screen());
        }

        [Fact]
        public void LogOutClearsTheSessionAndEveryTab()
        {
            var account = app.NewAccount();
            app.LogIn(account);
            // Binds a device, then logs in again so the tabs load the account with that device
            // already owned.
            int dev = OwnDevice(app);
            app.LogIn(account);
            // These view models are read before logging out, so the later checks prove that these
            // same instances are emptied.
            var control = Tab<ControlListViewModel>(app, 1);
            var devices = Tab<DeviceListViewModel>(app, 2);
            Assert.True(app.Phone.WaitFor(() => control.DataList.Any(d => d.id == dev) && devices.DataList.Any(d => d.id == dev)));
            // Unbinds the device while still logged in, so it returns to the shared pool that
            // OwnDevice and other tests draw from.
            Request(app, "DelDev", new ae<int>(dev));
            app.LogOut();
            // Logout must empty both tabs and the cached device list, drop the stored login, token
            // and user id, and leave the websocket out of state 1.
            Assert.True(app.Phone.WaitFor(() => control.DataList.Count == 0 && devices.DataList.Count == 0 && BaseDB.devList.Count == 0));
            Assert.Null(new UserInfo().GetLoginInfo());
            Assert.True(string.IsNullOrEmpty(ApiTokenSettings.Current.AccessToken));
            Assert.True(string.IsNullOrEmpty(UserSession.id));
            Assert.True(app.Phone.WaitFor(() => App._ws.GetWebSocketState() != 1));
        }

        [Fact]
        public void ARefusedSessionLogsOut()
        {
            app.LogIn(app.NewAccount());
            // Sets a token the server will not accept; switching to tab 3 then makes the app call
            // the server with it.
            ApiTokenSettings.Current.AccessToken = "expired";
            app.Phone.Tab(3);
            Assert.True(app.Phone.WaitFor(() => app.Phone.Top is LoginPage));
            app.Phone.Settle();
            // Once things settle, exactly one login page must be on the stack, so a refused
            // session does not stack login pages.
            Assert.Single(app.Phone.Main(() => Application.Current.MainPage.Navigation.NavigationStack.OfType<LoginPage>().ToList()));
            Assert.Null(new UserInfo().GetLoginInfo());
            Assert.True(string.IsNullOrEmpty(ApiTokenSettings.Current.AccessToken));
        }
    }
}
