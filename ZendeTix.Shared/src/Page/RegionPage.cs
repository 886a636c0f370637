/*
 * Code-behind for a page that creates its own RegionViewModel and passes device-list taps and
 * search text to it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.ViewModel;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegionPage : ContentPage
    {
        RegionViewModel vm;

        /// <summary>
        /// Cached on first use; stays null if BindingContext is not a RegionViewModel.
        /// </summary>
        RegionViewModel ViewModel { get { return vm ?? (vm = BindingContext as RegionViewModel); } }

        public RegionPage()
        {
            InitializeComponent();

            BindingContext = new RegionViewModel();

            listDevice.ItemSelected += (sender, e) =>
            {
                var item = listDevice.SelectedItem as RegionModel;
                // Clearing the selection lets the same row be tapped again; it re-raises
                // ItemSelected with null, which the next check ignores.
                listDevice.SelectedItem = null;
                if (item == null) return;

                ViewModel.SelectDeviceCommand(item);
            };
        }

        private void DefaultEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ViewModel.Search(e.NewTextValue);
        }
    }
}
