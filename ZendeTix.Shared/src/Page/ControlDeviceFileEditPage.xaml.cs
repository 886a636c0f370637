/*
 * Builds a page for editing a control device file. The XAML loads first, then code styles the top
 * bar and the submit button, with a narrower and shorter button on Android; the back button pops
 * the page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Core.Config;
using ZendeTix.Shared.ViewModel;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ControlDeviceFileEditPage : ContentPage
    {
        private Core.Control.DefaultNavigatioinBar topBar = new Core.Control.DefaultNavigatioinBar(40);
        public ControlDeviceFileEditPage()

        {
            // This must run before InitViews, because rootGrid and submit are fields set up from
            // the XAML and are null until it runs.
            InitializeComponent();
            InitViews();
        }

        /// <summary>
        /// Chaining to this() means styling finishes before the view model is bound.
        /// </summary>
        public ControlDeviceFileEditPage(ControlDeviceFileEditViewModel vm) : this()
        {
            this.BindingContext = vm;
        }

        private void InitViews()

        {
            this.rootGrid.BackgroundColor = Color.FromRgb (242, 242, 242);
            this.topBar.BackgroundColor = Color.White;
            this.topBar.SetLeftBtn("back");
            this.topBar.SetTitle(Resx.AppResources.Language_ControlDeviceFileEditing);
            this.topBar.TitleLab.TextColor = Color.Black;
            this.topBar.LeftButtonClick += (Sender, e) =>
            {
                Navigation.PopAsync();
            };

            this.submit.TextColor = Color.White;
            // For example, a ScreenWidth of 400 gives (400-100)/1.2 = 250.
            this.submit.WidthRequest = (DefaultConfig.ScreenWidth-100) / 1.2;
            this.submit.HeightRequest = 50;
            this.submit.BackgroundColor = Core.Configuration.Constants.LOGIN_COLOR;
            this.submit.BorderRadius = 25;
            // This replaces the values just set, so it must stay after them: Android gets
            // (400-100)/1.5 = 200 wide and 45 high.
            if (Device.RuntimePlatform == Device.Android)
            {
                this.submit.WidthRequest = (DefaultConfig.ScreenWidth - 100) / 1.5;
                this.submit.HeightRequest = 45;

            }
        }
    }
}
