/*
 * Shows a device-editing page whose view model's udid is drawn as a QR code. It also sets up a
 * white top bar whose back button pops the page. The view-model constructor chains to the
 * parameterless one, so the XAML controls exist before InitViews, the binding and InitData run.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Shared.ViewModel;
using Acr.UserDialogs;
using ZendeTix.Core.Service;
using ZendeTix.Core.Model;

using ZendeTix.Core.Util;
using ZendeTix.Core.Control;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceEditPage : ContentPage
    {
        ZendeTix.Core.Interface.IBarcodeService barcodeService= DependencyService.Get<ZendeTix.Core.Interface.IBarcodeService>();
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        public DeviceEditPage()
        {
            InitializeComponent();
        }
        public DeviceEditPage(DeviceEditViewModel vm)
            : this()
        {
            InitViews();
            BindingContext = vm;
            // InitData must come after InitializeComponent because it writes to the XAML-declared
            // scanner.
            InitData(vm);
        }




        void InitViews()
        {
            topBar.BackgroundColor = Color.White;
            topBar.SetLeftBtn("back");
            topBar.SetTitle(ZendeTix.Shared.Resx.AppResources.Language_EditDeviceInformation);
            topBar.TitleLab.TextColor = Color.Black;
            topBar.LeftButtonClick += (Sender, e) =>
            {
               
                // PopAsync is not awaited, so the handler returns before the pop finishes.
                Navigation.PopAsync();
            };
            }


       
        public void InitData(DeviceEditViewModel vm)
        {
            // A null or empty udid leaves the scanner with its XAML settings. Otherwise the udid
            // is drawn as a 250 by 250 QR code.
            if (vm.Model.udid.IsNotNullOrEmpty())
            {
                var width = 250;
                var height = 250;

                this.scanner.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;
                this.scanner.BarcodeOptions.Height = height;
                this.scanner.BarcodeOptions.Width = width;
                this.scanner.BarcodeValue = vm.Model?.udid;
            }
        }
    }
}
