/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled and loaded at construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BindingNumberPage3 : ContentPage
	{
		
		public BindingNumberPage3 ()
		{
			this.InitializeComponent ();
		}
	}
}
