/*
 * Loads the server-selection page from XAML, then styles its submit button.
 */
using ZendeTix.Shared.ViewModel;
using ZendeTix.Core.Config;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Control;
using FormsToolkit;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectServerPage : ContentPage
    {
        public SelectServerPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates submit.
            InitViews();
        }

        private void InitViews()
        {
            submit.TextColor = Color.White;
            // A ScreenWidth of 410 gives (410 - 50) / 1.2 = 300.
            submit.WidthRequest = (DefaultConfig.ScreenWidth - 50) / 1.2;
            submit.HeightRequest = 35;

            submit.BackgroundColor = Constants.LOGIN_COLOR;
            // 17 is about half the 35 height, giving nearly round ends.
            submit.BorderRadius = 17;

        }
    }
}
