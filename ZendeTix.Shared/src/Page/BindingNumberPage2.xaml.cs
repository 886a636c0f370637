/*
 * Xamarin.Forms page that creates its own BindingNumberPage2Model as binding context and has it
 * load data every time the page appears.
 */
using ZendeTix.Shared.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BindingNumberPage2 : ContentPage
    {
        BindingNumberPage2Model vm;
        /// <summary>
        /// Caches BindingContext on first read; if the context is not a BindingNumberPage2Model,
        /// this yields null and the cast is retried next time.
        /// </summary>
        private BindingNumberPage2Model ViewModel => vm ?? (vm = BindingContext as BindingNumberPage2Model);

        public BindingNumberPage2()
        {
            InitializeComponent();
            BindingContext = new BindingNumberPage2Model();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first, so the data is reloaded each time the
            // page is shown.
            ViewModel.InitData();
        }
    }
}
