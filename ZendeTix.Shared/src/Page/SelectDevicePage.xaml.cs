/*
 * Shows a device list with a search box, bound to the view model passed in; picking a device hands
 * it to the view model, and typed text is forwarded as a search.
 */
using ZendeTix.Shared.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Shared.Model;
using ZendeTix.Core.Control;
using ZendeTix.Shared;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectDevicePage : ContentPage
    {
        SelectDeviceViewModel vm;
        /// <summary>
        /// Casts the binding context once and caches it.
        /// </summary>
        SelectDeviceViewModel ViewModel => vm ?? (vm = BindingContext as SelectDeviceViewModel);

        public SelectDevicePage(SelectDeviceViewModel vm)
        {
            InitializeComponent();

            BindingContext = vm;

            listDevice.ItemSelected += (sender, e) =>
            {
                var it = listDevice.SelectedItem as reDevsApiModel;
                // Clearing the selection raises ItemSelected again with null, which the check
                // below ignores, and lets the same device be picked again.
                listDevice.SelectedItem = null;

                if (it == null) return;

                vm.SelectDeviceCommand(it);
            };
        }

        private void DefaultEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ViewModel.Search(e.NewTextValue);
        }
    }
}
