/*
 * Page whose XAML is compiled at build time; the second constructor builds the page and then binds
 * it to the given BrowserViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Core.ViewModel;

namespace ZendeTix.Core.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrowserPage : ContentPage
    {
        public BrowserPage()
        {
            InitializeComponent();
        }

        public BrowserPage (BrowserViewModel vm)
            : this()
        {
            BindingContext = vm;
        }
    }
}
