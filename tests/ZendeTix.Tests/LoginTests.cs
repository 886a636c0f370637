/*
 * Checks log-in and its failures through the login page. A successful log-in must leave an access
 * token, the account's phone number in the session, a stored auto-login flag, an open socket
 * (state 1) and Home's connection colour turned green. Wrong passwords and unknown numbers must
 * each show their dialog and keep the login page on top.
 */
using System.Linq;
using Xunit;
using ZendeTix.Shared;
using ZendeTix.Shared.Helpers.Settings;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;
using ZendeTix.Shared.Services;
using ZendeTix.Shared.ViewModel;

namespace ZendeTix.Tests
{
    [Collection("app")]
    public class LoginTests
    {
        readonly AppFixture app;
        public LoginTests(AppFixture app) => this.app = app;

        [Fact]
        public void LogInStoresTheSessionAndConnectsTheSocket()
        {
            var account = app.NewAccount();
            app.LogIn(account);

            Assert.False(string.IsNullOrEmpty(ApiTokenSettings.Current.AccessToken));
            Assert.Equal(account, UserSession.phonenumber);
            var stored = new UserInfo().GetLoginInfo();
            Assert.True(stored.AutoLogin);
            // The socket opens asynchronously, so its state is polled.
            Assert.True(app.Phone.WaitFor(() => App._ws.GetWebSocketState() == 1));
            var home = app.Phone.Main(() => (HomePageViewModel)((HomeTabbedPage)((Xamarin.Forms.NavigationPage)Xamarin.Forms.Application.Current.MainPage).RootPage).Children[0].BindingContext);
            Assert.True(app.Phone.WaitFor(() => home.OnLineColor == "#02c158"));
        }

        [Fact]
        public void WrongPasswordAndUnknownUserAreTold()
        {
            var account = app.NewAccount();
            app.LogOut();
            // The part of the account name after its first underscore is typed as the user name.
            app.Phone.Enter("#0", account.Split('_')[1]);
            app.Phone.Enter("#1", "wrong99");
            app.Phone.Tap("submit");
            Assert.Contains(app.Phone.Dialogs, d => d.Contains(AppResources.Language_UserNameAndPwdError));

            // A number no account is expected to use; the wrong password from before stays
            // entered.
            app.Phone.Enter("#0", "13700000000");
            app.Phone.Tap("submit");
            Assert.Contains(app.Phone.Dialogs, d => d.Contains(AppResources.Language_TheUserIsNotRegistered));
            Assert.IsType<LoginPage>(app.Phone.Top);
        }
    }
}
