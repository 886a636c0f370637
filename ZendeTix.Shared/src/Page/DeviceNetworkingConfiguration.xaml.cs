/*
 * Code-behind for a page whose XAML is compiled at build time; the constructor builds the
 * XAML-defined layout, then runs a separate view setup step.
 */
using ZendeTix.Core.Control;
using ZendeTix.Shared.ViewModel;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceNetworkingConfiguration
    {
        public DeviceNetworkingConfiguration()
		{
			// Must run first, since elements named in the XAML exist only after this call.
			InitializeComponent();

            InitViews();
		}

        private void InitViews() { }
    }
}
