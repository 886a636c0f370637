/*
 * Code-behind for a forgot-password page: the constructor builds the view, binds a new
 * ForgotPasswordViewModel, hides the navigation bar and turns on the iOS safe area. It then sizes
 * and styles the submit button, and each time the page appears it asks the view model to load its
 * data.
 */
using ZendeTix.Core.Config;
using ZendeTix.Shared.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage1
    {
        ForgotPasswordViewModel vm;
        /// <summary>
        /// The cast is cached on first use, so if BindingContext is replaced later, this still
        /// returns the earlier view model.
        /// </summary>
        ForgotPasswordViewModel ViewModel => vm ?? (vm = BindingContext as ForgotPasswordViewModel);
        public ForgotPasswordPage1()
        {
            InitializeComponent();
            BindingContext = new ForgotPasswordViewModel();
            NavigationPage.SetHasNavigationBar(this, false);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            InitViews();
        }

        void InitViews()
        {
            submit.TextColor = Color.White;
            // For example, a ScreenWidth of 410 gives (410 - 50) / 1.2 = 300.
            submit.WidthRequest = (DefaultConfig.ScreenWidth - 50) / 1.2;
            submit.HeightRequest = 35;
            submit.BorderRadius = 17;
            if (Device.RuntimePlatform == "Android")
            {
                padding1.Padding = new Thickness(5);
                padding2.Padding = new Thickness(5);
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, including returns to the page, not only the first.
            ViewModel.InitData();
        }
    }
}
