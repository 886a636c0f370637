/*
 * Builds a page from its XAML markup, then styles its quit button with fixed colours, rounded
 * corners and a width taken from the screen width.
 */
using ZendeTix.Core.Config;
using ZendeTix.Core.Configuration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BindingEmailPage1 : ContentPage
	{
		public BindingEmailPage1 ()
		{
			InitializeComponent ();
			// Must follow InitializeComponent, which creates the quit button from the XAML.
			InitViews();
		}

		void InitViews()
		{
			quit.TextColor = Color.White;
			// For example, a screen width of 410 gives (410 - 50) / 1.2 = 300.
			quit.WidthRequest = (DefaultConfig.ScreenWidth - 50) / 1.2;
			quit.HeightRequest = 42;
			quit.BackgroundColor= Constants.LOGIN_COLOR;
			quit.BorderRadius=6;
		}
	}
}
