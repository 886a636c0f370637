/*
 * Checks the About page opened from tab 3. It shows the installed version, and its new-version dot
 * appears only after an update check finds a newer build that the user declines. The fixture state
 * that the test changes is put back in its finally block.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using ZendeTix.Shared;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.Resx;

namespace ZendeTix.Tests
{
    [Collection("app")]
    public class AboutTests
    {
        readonly AppFixture app;
        public AboutTests(AppFixture app) => this.app = app;

        /// <summary>
        /// Pops to the root without animation first, so tab 3 and About are reached whatever page
        /// an earlier test left on top.
        /// </summary>
        AboutPage OpenAbout()
        {
            app.Phone.Main(() => Application.Current.MainPage.Navigation.PopToRootAsync(false));
            app.Phone.Tab(3);
            app.Phone.Tap(AppResources.Language_About);
            return Assert.IsType<AboutPage>(app.Phone.Top);
        }

        bool DotShown(AboutPage page) => app.Phone.Main(() => page.FindByName<Label>("newVersion").IsVisible);

        [Fact]
        public void AboutShowsTheVersionAndTheNewVersionDot()
        {
            app.LogIn(app.NewAccount());
            var page = OpenAbout();
            Assert.Equal(VersionTracking.CurrentVersion, app.Phone.Main(() => page.FindByName<Label>("VersionName").Text));
            Assert.False(DotShown(page));

            var (answer, build) = (app.Phone.Answer, app.Server.LatestBuild);
            try
            {
                // A check finds a newer build; the user puts it off, and About shows the dot.
                app.Server.LatestBuild = (int.Parse(VersionTracking.CurrentBuild) + 1).ToString();
                app.Phone.Answer = _ => false;
                Task.Run(App.CheckNewVersion).Wait();
                app.Phone.Settle();
                Assert.True(DotShown(OpenAbout()));
            }
            finally
            {
                app.Phone.Answer = answer;
                app.Server.LatestBuild = build;
                // HasNewVersion is static, so it is cleared here or later tests would see the dot.
                App.HasNewVersion = false;
            }
        }
    }
}
