/*
 * Builds a Xamarin.Forms page that loads its XAML layout and then styles the quit button in code.
 */
using ZendeTix.Core.Config;
using ZendeTix.Core.Configuration;
using ZendeTix.Core.Control;
using ZendeTix.Shared.Page;
using ZendeTix.Shared.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BindingNumberPage1 : ContentPage
    {
        public BindingNumberPage1()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the quit control that InitViews
            // styles.
            InitViews();
        }

        private void InitViews()
        {
            quit.TextColor = Color.White;
            // For example, a screen width of 410 gives (410-50)/1.2 = 300.
            quit.WidthRequest =(DefaultConfig.ScreenWidth-50)/1.2;
            quit.HeightRequest = 42;
            quit.BackgroundColor = Constants.LOGIN_COLOR;
            quit.BorderRadius = 6;
        }
    }
}
