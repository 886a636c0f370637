/*
 * Styles this page's background, a top bar with a back button and title, and a submit button sized
 * from the screen width. The view-model constructor runs the default setup first and then sets the
 * binding context.
 */
using ZendeTix.Core.Config;
using ZendeTix.Core.Configuration;
using ZendeTix.Shared.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectDeviceEditPage : ContentPage
    {
        ZendeTix.Core.Control.DefaultNavigatioinBar topBar = new Core.Control.DefaultNavigatioinBar(40);
        public SelectDeviceEditPage()
        {
            InitializeComponent();
            InitViews();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the views exist and are styled before the
        /// view model is bound.
        /// </summary>
        public SelectDeviceEditPage(SelectDeviceEditViewModel vm) : this()
        {
            BindingContext = vm;
        }


        void InitViews()
        {
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            topBar.BackgroundColor = Color.White;
            topBar.SetLeftBtn("back");
            topBar.SetTitle(Resx.AppResources.Language_ControlDeviceEditing);
            topBar.TitleLab.TextColor = Color.Black;
            topBar.LeftButtonClick += delegate
            {
                // Back pops this page off the navigation stack; the returned task is not awaited.
                Navigation.PopAsync();
            };
            submit.TextColor = Color.White;
            // For example, a screen width of 400 gives (400 - 100) / 1.2 = 250.
            submit.WidthRequest = (DefaultConfig.ScreenWidth - 100) / 1.2;
            submit.HeightRequest = 50;
            submit.BackgroundColor = Constants.LOGIN_COLOR;
            submit.BorderRadius = 25;
            // Android replaces the sizes set above, so at width 400 the button becomes 200 wide
            // and 45 high.
            if (Device.RuntimePlatform == Device.Android)
            {
                submit.WidthRequest = (DefaultConfig.ScreenWidth - 100) / 1.5;
                submit.HeightRequest = 45;
            }
        }
    }
}
