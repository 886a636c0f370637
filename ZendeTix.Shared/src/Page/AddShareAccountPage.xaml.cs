/*
 * Declares a Xamarin.Forms page whose content comes entirely from its build-time-compiled XAML;
 * the code-behind only loads that markup.
 */
using FormsToolkit;
using ZendeTix.Shared.ViewModel;
using ZendeTix.Shared.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Shared.Page.My;
using ZendeTix.Shared.Model;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddShareAccountPage : ContentPage
    {
        public AddShareAccountPage()
        {
            // Builds the controls declared in the paired XAML; without this call the page has no
            // content.
            InitializeComponent();
        }
    }
}
