/*
 * Code-behind for a Xamarin.Forms page: it builds the compiled XAML layout, then binds it to a new
 * EnterPhoneSharingViewModel.
 */
using ZendeTix.Core.Model;
using ZendeTix.Shared.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterPhoneSharingPage1 : ContentPage
    {
        EnterPhoneSharingViewModel vm;
        EnterPhoneSharingViewModel ViewModel
        {
            // The view model is cached on the first successful cast, so a BindingContext replaced
            // later is not picked up; a failed cast leaves it null and retries on the next read.
            get { return vm ?? (vm = BindingContext as EnterPhoneSharingViewModel); }
        }

        public EnterPhoneSharingPage1()
        {
            InitializeComponent();
			BindingContext = new EnterPhoneSharingViewModel();
        }
    }
}
