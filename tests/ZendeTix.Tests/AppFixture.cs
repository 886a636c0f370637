using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using ZendeTix.Launcher;
using ZendeTix.Server;
using ZendeTix.Shared.Business;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZendeTix.Tests
{
    /// <summary>
    /// One server stand-in and one phone for the whole run: the app is started once, the way
    /// MainActivity starts it, as a phone runs one app.
    /// </summary>
    public class AppFixture : IDisposable
    {
        [ModuleInitializer]
        internal static void FreshPhone()
        {
            var home = Path.Combine(Path.GetTempPath(), "zendetix-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("ZENDETIX_HOME", home);
        }

        public ServerHost Server { get; }
        public Phone Phone { get; } = new Phone();

        public AppFixture()
        {
            Server = ServerHost.Start(0);
            Phone.Answer = _ => true;
            Phone.Start(Server.ApiUrl, Server.SocketUrl, Server.MediaUrl);
        }

        public void Dispose() => Server.Stop();

        static int nextPhone;

        /// <summary>A new account registered through the app's own request, as RegisterViewModel sends it.</summary>
        public string NewAccount(string password = "secret1", string region = "86")
        {
            var phone = region + "_139" + (++nextPhone).ToString("D8");
            var userId = Phone.Main(() => Request("Register", new { Phone = phone, Email = "", Password = password, ConfirmPassword = password })).Message;
            Phone.Main(() => Request("RegisterVerifyCode", new { Phone = phone, Email = "", Code = ServerHost.LastCode(phone), UserId = userId }));
            return phone;
        }

        static Core.Service.ServiceResponse Request(string name, object body) =>
            Task.Run(() => BusinessService.Request(name, body)).Result;

        /// <summary>Logs in from the login page as a user types it.</summary>
        public void LogIn(string phone, string password = "secret1")
        {
            LogOut();
            Phone.Enter("#0", phone.Split('_')[1]);
            Phone.Enter("#1", password);
            Phone.Tap("submit");
            Assert.True(Phone.WaitFor(() => !(Phone.Top is LoginPage)), "still on the login page");
            Phone.Settle();
        }

        /// <summary>Back to the login page through the Me tab's log-out button, if logged in.</summary>
        public void LogOut()
        {
            while (Phone.Main(() => PopupCount()) > 0) Phone.Back();
            if (Phone.Top is LoginPage) return;
            Phone.Main(() => { Application.Current.MainPage.Navigation.PopToRootAsync(false); return 0; });
            Phone.Tab(3);
            Phone.Tap(AppResources.Language_PhoneNumber);
            Phone.Tap("quit");
            Assert.True(Phone.WaitFor(() => Phone.Top is LoginPage));
        }

        static int PopupCount() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count;
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
