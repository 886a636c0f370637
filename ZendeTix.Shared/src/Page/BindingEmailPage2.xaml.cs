/*
 * Xamarin.Forms page whose layout comes from XAML compiled at build time; it adds no logic of its
 * own.
 */
using ZendeTix.Shared.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BindingEmailPage2 : ContentPage
    {
        public BindingEmailPage2()
        {
            // Builds the controls declared in the XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
