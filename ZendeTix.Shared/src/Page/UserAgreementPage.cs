/*
 * Xamarin.Forms page whose content comes from compiled XAML, loaded when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserAgreementPage : ContentPage
	{
		public UserAgreementPage ()
		{
			InitializeComponent ();
		}
	}
}
