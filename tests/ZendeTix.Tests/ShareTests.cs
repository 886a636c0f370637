/*
 * Exercises sharing between accounts from the Share page. Shares are added by scanning an
 * account's QR code or by typing a phone number or e-mail, then listed in both directions and
 * stopped. Each test creates two accounts and starts logged in as the first. Helpers switch
 * logins, read share lists from the server and add a share without using the UI. Only the test
 * that claims a device sets tookDevice; Dispose then logs back in as its owner so that Release
 * finds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.ViewModel;
using static Acr.UserDialogs.UserDialogs;

namespace ZendeTix.Tests
{
    [Collection("app")]
    public class ShareTests : IDisposable
    {
        readonly AppFixture app;
        readonly string me, other;
        /// <summary>
        /// Stays false unless a device was actually claimed, so the other tests skip the release.
        /// </summary>
        bool tookDevice;

        /// <summary>Two fresh accounts; the first is logged in.</summary>
        public ShareTests(AppFixture app)
        {
            this.app = app;
            me = app.NewAccount();
            other = app.NewAccount();
            app.LogIn(me);
        }

        public void Dispose()
        {
            if (!tookDevice) return;
            // Release deletes the logged-in account's devices, and the device test ends logged in
            // as the other account.
            if (UserSession.phonenumber != me) app.LogIn(me);
            Requests.Release(app);
        }

        /// <summary>Me → Share → one of its two rows.</summary>
        void OpenShares(string row)
        {
            // The row argument is MySharingAccount for shares this account gives, or SharedAccount
            // for shares given to it.
            app.Phone.Tab(3);
            app.Phone.Tap(AppResources.Language_Share);
            app.Phone.Tap(row);
        }

        /// <summary>
        /// The session udid serves as the account's QR code in the scan tests. The account stays
        /// logged in, so callers log back in as themselves.
        /// </summary>
        string UdidOf(string account)
        {
            app.LogIn(account);
            return UserSession.udid;
        }

        /// <summary>
        /// These requests take no body. In these tests GetShareUser lists whom the session shares
        /// with, and GetBeShareUser lists who shares with it.
        /// </summary>
        List<reUserShares> Shares(string name) => (List<reUserShares>)Requests.Send(app, name, null).Message;

        /// <summary>
        /// Shares by phone number, with an empty e-mail.
        /// </summary>
        void ShareWith(string account) => Requests.Send(app, "AddUserShares", new af<string, string>(account, ""));

        [Fact]
        public void ScanningAnAccountQrSharesWithIt()
        {
            var code = UdidOf(other);
            app.LogIn(me);
            OpenShares(AppResources.Language_MySharingAccount);
            app.Phone.Tap("toolbarShopList");
            app.Phone.Tap(AppResources.Language_ScanSharing);
            app.Phone.Scan(code);
            // After a successful share the app shows a toast and returns to the add page rather
            // than the list.
            Assert.Equal("Toast: " + AppResources.Language_ShareSuccess, Shown.Last());
            Assert.IsType<AddShareAccountPage>(app.Phone.Top);
            Assert.Equal(other, Shares("GetShareUser").Single().phonenumber);
        }

        [Fact]
        public void ScanningMyOwnOrAnAlreadySharedQrIsRefused()
        {
            var code = UdidOf(other);
            app.LogIn(me);
            ShareWith(other);
            OpenShares(AppResources.Language_MySharingAccount);
            app.Phone.Tap("toolbarShopList");
            // The already-shared code is tried before this account's own code. UserSession.udid is
            // read here while the first account is logged in.
            foreach (var (qr, text) in new[] { (code, AppResources.Language_TheShareAlreadyExists), (UserSession.udid, AppResources.Language_UnableToShareMyself) })
            {
                app.Phone.Tap(AppResources.Language_ScanSharing);
                app.Phone.Scan(qr);
                Assert.Equal("Toast: " + text, Shown.Last());
                Assert.IsType<AddShareAccountPage>(app.Phone.Top);
            }
            // Neither refused scan added a share.
            Assert.Single(Shares("GetShareUser"));
        }

        [Fact]
        public void MySharingAccountsShowThePhoneOrElseTheEmail()
        {
            ShareWith(other);
            // An account registered by e-mail has no phone number.
            var mail = "share-list@example.org";
            // This account is registered by e-mail only, then shared by e-mail with an empty phone
            // number.
            Requests.Send(app, "Register", new { Phone = "", Email = mail, Password = "secret1", ConfirmPassword = "secret1" });
            Requests.Send(app, "AddUserShares", new af<string, string>("", mail));
            OpenShares(AppResources.Language_MySharingAccount);
            var screen = app.Phone.Screen();
            // Row 0 shows the phone-registered account by its phone number, and row 1 shows the
            // e-mail account by its address.
            Assert.Contains("0: " + other, screen);
            Assert.Contains("1: " + mail, screen);
        }

        [Fact]
        public void StoppingASharingRemovesIt()
        {
            ShareWith(other);
            OpenShares(AppResources.Language_MySharingAccount);
            // The share list uses the list name listPeriodTime, and swiping row 0 offers Delete.
            app.Phone.Swipe("listPeriodTime", 0, AppResources.Language_Delete);
            Assert.Equal("Toast: " + AppResources.Language_DeleteSuccess, Shown.Last());
            // The share must disappear from the view model as well as from the server.
            Assert.Empty(app.Phone.Main(() => ((MySharingAccountViewModel)app.Phone.Top.BindingContext).ListSharesModel));
            Assert.Empty(Shares("GetShareUser"));
        }

        [Fact]
        public void SharingByPhoneNumber()
        {
            OpenShares(AppResources.Language_MySharingAccount);
            app.Phone.Tap("toolbarShopList");
            app.Phone.Tap(AppResources.Language_EnterAPhoneNumberOrEmailShare);
            // The part of the account name after the underscore is typed as its phone number.
            app.Phone.Enter("#0", other.Split('_')[1]);
            app.Phone.Tap(AppResources.Language_Complete);
            Assert.Equal("Toast: " + AppResources.Language_ShareSuccess, Shown.Last());
            Assert.IsType<AddShareAccountPage>(app.Phone.Top);
            Assert.Equal(other, Shares("GetShareUser").Single().phonenumber);
        }

        [Fact]
        public void SharingByPhoneOrEmailTakesExactlyOne()
        {
            OpenShares(AppResources.Language_MySharingAccount);
            app.Phone.Tap("toolbarShopList");
            app.Phone.Tap(AppResources.Language_EnterAPhoneNumberOrEmailShare);
            // Completing with both fields empty is refused. Filling in both fields is refused as
            // well, and the page stays open either way.
            app.Phone.Tap(AppResources.Language_Complete);
            Assert.Equal("Toast: " + AppResources.Language_PleaseEnterYourPhoneNumberOrEmailAddress, Shown.Last());
            app.Phone.Enter("#0", other.Split('_')[1]);
            app.Phone.Enter("#1", "someone@example.org");
            app.Phone.Tap(AppResources.Language_Complete);
            Assert.Equal("Toast: " + AppResources.Language_YouCanOnlyEnterPhoneNumberOrEmailAddress, Shown.Last());
            Assert.IsType<EnterPhoneSharingPage1>(app.Phone.Top);
            Assert.Empty(Shares("GetShareUser"));
        }

        [Fact]
        public void AccountsSharingWithMeAreListed()
        {
            ShareWith(other);
            app.LogIn(other);
            OpenShares(AppResources.Language_SharedAccount);
            Assert.Contains("0: " + me, app.Phone.Screen());
        }

        [Fact]
        public void LeavingAShareDropsItsDevicesFromTheTabs()
        {
            // If no device is free, the flag stays false and Dispose skips the release.
            tookDevice = Requests.TakeDevices(app, 1).Count == 1;
            ShareWith(other);
            app.LogIn(other);
            // The device tab's view model is taken from the home page's second child before the
            // share is left, so the test can watch that same object drop the shared device.
            var control = app.Phone.Main(() => (ControlListViewModel)((HomeTabbedPage)((Xamarin.Forms.NavigationPage)Xamarin.Forms.Application.Current.MainPage).RootPage).Children[1].BindingContext);
            app.Phone.Tab(1);
            // The shared device shows up on the other account's device tab.
            Assert.True(app.Phone.WaitFor(() => control.DataList.Count == 1));
            OpenShares(AppResources.Language_SharedAccount);
            app.Phone.Swipe("listPeriodTime", 0, AppResources.Language_Delete);
            Assert.Empty(app.Phone.Main(() => ((SharedAccountViewModel)app.Phone.Top.BindingContext).ListSharesModel));
            // Leaving the share must remove the device from the tab without reopening it.
            Assert.True(app.Phone.WaitFor(() => control.DataList.Count == 0));
            Assert.Empty(Shares("GetBeShareUser"));
        }
    }
}
