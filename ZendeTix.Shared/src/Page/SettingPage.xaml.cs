using ZendeTix.Core.Control;
using Xamarin.Forms;
using ZendeTix.Shared.ViewModel;
using ZendeTix.Core;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    /// <summary>
    /// SettingPage class
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingPage : ContentPage
    {
        /// <summary>
        /// SettingPage method
        /// </summary>
        public SettingPage()
        {
            // Builds the XAML tree, creating the SettingViewModel binding context and the named
            // switches, so it must run before anything touches them.
            InitializeComponent();
            // Runs after InitializeComponent so any view setup finds the switches already bound.
            InitViews();

        }
        /// <summary>
        /// init views
        /// </summary>
        void InitViews()
        {

        }

    }
}
