/*
 * A Xamarin.Forms page whose constructor only loads its compiled XAML layout.
 */
using ZendeTix.Shared.ViewModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BindingEmailPage3 : ContentPage
    {
        public BindingEmailPage3()
        {

            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        

        }

    }
}
