/*
 * Code-behind for a content page whose whole layout comes from its XAML markup, which the class
 * attribute compiles at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Sockets.Plugin;
using Sockets.Plugin.Abstractions;
using Acr.UserDialogs;
using ZendeTix.Core.ViewModel;
using ZendeTix.Core.Control;
using ZendeTix.Core.FormsVideoLibrary;

using ZendeTix.Shared.ViewModel;
using ZendeTix.Core.Behavior;

namespace ZendeTix.Shared.Page {
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class NickNamePage : global::Xamarin.Forms.ContentPage {
        
        
        public NickNamePage() {
            // Builds the XAML-declared UI; the page sets up nothing else.
            this.InitializeComponent();
        }
    }
}
