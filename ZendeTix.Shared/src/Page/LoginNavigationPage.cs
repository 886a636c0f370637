/*
 * Navigation container that differs from NavigationPage only on Android, where a back press while
 * LoginPage is on top does not pop it.
 */
using Xamarin.Forms;

namespace ZendeTix.Shared.Page
{
	public class LoginNavigationPage : NavigationPage
	{
		public LoginNavigationPage(Xamarin.Forms.Page root) : base(root)
		{
		}

        protected override bool OnBackButtonPressed()
        {
            if (Device.RuntimePlatform == Device.Android && CurrentPage is LoginPage)
            {
                return false;
            }
            return base.OnBackButtonPressed();
        }
    }
}
