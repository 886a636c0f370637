/*
 * Code-behind for a XAML-compiled Xamarin.Forms page whose constructor loads the markup and then
 * runs a separate view setup step.
 */
using ZendeTix.Core.Control;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Shared.ViewModel;
using ZendeTix.Core;
using Newtonsoft.Json;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyShare : ContentPage
    {
        private DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        public MyShare()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so any elements named in the XAML already exist when
            // setup code touches them.
            InitViews();
        }

        private void InitViews()
        {

        }

    }
}
