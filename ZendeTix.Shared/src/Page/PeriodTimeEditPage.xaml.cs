/*
 * Builds a XAML page whose constructor loads the markup, then styles the grey background and a
 * rounded submit button sized from the screen width. The view-model overload runs that setup first
 * and then sets the binding context.
 */
using Xamarin.Forms;
using ZendeTix.Core;
using ZendeTix.Core.Config;
using ZendeTix.Core.Control;
using ZendeTix.Core.Configuration;
using ZendeTix.Shared.ViewModel;
using Plugin.Settings;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PeriodTimeEditPage : ContentPage
    {
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        public PeriodTimeEditPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates rootGrid and submit from the XAML.
            InitViews();
        }

        public PeriodTimeEditPage(PeriodTimeEditViewModel vm) : this()
        {
            this.BindingContext = vm;
        }

        void InitViews()
        {
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            submit.TextColor = Color.White;
            // With a screen width of 400, (400 - 100) / 1.2 gives 250.
            submit.WidthRequest = (DefaultConfig.ScreenWidth - 100) / 1.2;
            submit.HeightRequest = 50;
            submit.BackgroundColor = Constants.LOGIN_COLOR;
            submit.BorderRadius = 25;

            if (Device.RuntimePlatform == Device.Android)
            {
                // Overrides the sizes set above; a 400 width gives 300 / 1.5 = 200.
                submit.WidthRequest = (DefaultConfig.ScreenWidth - 100) / 1.5;
                submit.HeightRequest = 45;
            }
        }
    }
}
