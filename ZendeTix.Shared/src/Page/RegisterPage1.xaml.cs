/*
 * Shows a registration screen. The constructor loads the XAML, binds a new RegisterViewModel,
 * hides the navigation bar, keeps content inside the iOS safe area and sizes the two buttons. The
 * view model's data is initialised each time the page appears.
 */
using ZendeTix.Core.Config;
using ZendeTix.Shared.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage1 : ContentPage
    {
        RegisterViewModel vm;
        /// <summary>
        /// The cast is cached on first access, so replacing BindingContext afterwards is not
        /// reflected here.
        /// </summary>
        RegisterViewModel ViewModel => vm ?? (vm = BindingContext as RegisterViewModel);

        public RegisterPage1()
        {
            InitializeComponent();
            BindingContext = new RegisterViewModel();
            NavigationPage.SetHasNavigationBar(this, false);
            On<iOS>().SetUseSafeArea(true);
            InitViews();
        }

        void InitViews()
        {
            submit.TextColor = Color.White;
            // Each button is a fixed share of the screen: a width of 410 gives (410 - 50) / 1.2 =
            // 300.
            submit.WidthRequest = (DefaultConfig.ScreenWidth - 50) / 1.2;
            submit.HeightRequest = 35;
            submit.BorderRadius = 17;

            submit1.TextColor = Color.White;
            submit1.WidthRequest = (DefaultConfig.ScreenWidth - 50) / 1.2;
            submit1.HeightRequest = 35;
            submit1.BorderRadius = 17;

            // The four padding containers get an extra 5-unit inset only on Android.
            if (Device.RuntimePlatform == "Android")
            {
                padding1.Padding = new Thickness(5);
                padding2.Padding = new Thickness(5);
                padding3.Padding = new Thickness(5);
                padding4.Padding = new Thickness(5);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, including a return from another page, not only on
            // first display.
            ViewModel.InitData();
        }
    }
}
