/*
 * Lists scan results held by its own view model and tries to connect when one is picked. The
 * result code from AddNetWork picks the outcome: 2 opens a password popup, whose callback retries
 * with the password. The first appearance runs the init command, and later appearances refresh
 * only after NextRefreshTime.
 */
using ZendeTix.Shared.ViewModel;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectWifiPage : ContentPage
    {
        private SelectWifiViewModel vm;
        /// <summary>
        /// Casts BindingContext once and caches it, so later changes to BindingContext are not
        /// seen.
        /// </summary>
        private SelectWifiViewModel ViewModel => vm ?? (vm = BindingContext as SelectWifiViewModel);
        private System.Action selectWifiAction;
        /// <summary>
        /// Set before the popup opens, so SetPassword knows which network to retry.
        /// </summary>
        private Core.WifiScanResult selectedWifiScanResult;

        public SelectWifiPage()
        {
            InitializeComponent();
            BindingContext = new SelectWifiViewModel();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);

            listWifi.ItemSelected += async (sender, e) =>
            {
                var wifi = listWifi.SelectedItem as Core.WifiScanResult;
                // Clearing the selection lets the same row be picked again, but it raises
                // ItemSelected once more with no item, which the null check below ignores.
                listWifi.SelectedItem = null;
                if (wifi == null)
                {
                    return;
                }

                // Codes: 0 shows a failure toast, 1 is silent, 2 asks for a password, and any
                // other code shows an error toast.
                var connect = ViewModel.AddNetWork(wifi);
                switch (connect)
                {
                    case 0:
                        ViewModel.Toast("连接失败");
                        break;
                    case 2:
                        selectedWifiScanResult = wifi;
                        var page = new SetNetworkPasswordPage(SetPassword);
                        await PopupNavigation.Instance.PushAsync(page);
                        break;
                    case 1:
                        break;
                    default:
                        ViewModel.Toast("连接异常");
                        break;
                }
            };
        }

        private bool isInitialization;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!isInitialization)
            {
                ViewModel.ExecuteInitCommand();
                isInitialization = true;
                return;
            }

            RefreshPage();
        }

        private void RefreshPage()
        {
            // Refreshes only once the deadline has passed, e.g. NextRefreshTime 10:05 and now
            // 10:06 runs the refresh.
            if (System.DateTime.Now > (ViewModel?.NextRefreshTime ?? System.DateTime.Now))
            {
                ViewModel.RefreshCommand.Execute(null);
            }
        }

        private void SetPassword(string password)
        {
            // Here code 2 has no case of its own, so it falls to the error toast.
            var connect = ViewModel.AddNetWork(selectedWifiScanResult, password);
            switch (connect)
            {
                case 0:
                    ViewModel.Toast("连接失败");
                    break;
                case 1:
                    break;
                default:
                    ViewModel.Toast("连接异常");
                    break;
            }
        }
    }
}
