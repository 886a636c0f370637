using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZendeTix.Core.Control;
using ZendeTix.Core.Interface;
using ZendeTix.Droid.Service;
using ZendeTix.Shared;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Droid.Renderer;

namespace ZendeTix.Tests
{
    [Collection("app")]
    public class StartupTests
    {
        readonly AppFixture app;
        public StartupTests(AppFixture app) => this.app = app;

        [Fact]
        public void StartShowsTheTabsAndTheLoginPage()
        {
            app.LogOut();
            var tabs = app.Phone.Main(() => ((NavigationPage)Application.Current.MainPage).RootPage as HomeTabbedPage);
            Assert.NotNull(tabs);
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
    }
}
