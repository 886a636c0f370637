/*
 * Creates its own view model, shows or repositions the about element depending on whether a newer
 * app version exists, records network state and refreshes data each time the page appears, and
 * pushes a detail page when one of five elements is tapped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Core.Helper;

namespace ZendeTix.Shared.Page
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyPage : Xamarin.Forms.ContentPage
	{
		Shared.ViewModel.MyViewModel vm;
		/// <summary>
		/// Casts and caches BindingContext on first use, so a later BindingContext swap is not
		/// seen. It stays null if the context is not MyViewModel.
		/// </summary>
		Shared.ViewModel.MyViewModel ViewModel => vm ?? (vm = BindingContext as Shared.ViewModel.MyViewModel);

		public MyPage ()
		{
			InitializeComponent ();
			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea (this, true);

			BindingContext = new Shared.ViewModel.MyViewModel ();

			if (App.HasNewVersion) {
				about.IsVisible = true;
			} else {
				aboutBackLight.HorizontalOptions = LayoutOptions.EndAndExpand;
			}
		}

		protected override async void OnAppearing ()
		{
			base.OnAppearing ();

			// Any access level other than full Internet, such as local-only or constrained, counts
			// as unavailable.
			if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet) {
				ViewModel.NetworkUnavailable = false;
			} else {
				ViewModel.NetworkUnavailable = true;
			}

			// Make sure we have the latest.
			await ViewModel.ExecuteRefreshCommandAsync ();
		}

		async void Info_Tapped (object sender, EventArgs e)
		{
			// Navigation goes through the app-wide App.Navigation rather than this page's own
			// Navigation property.
			await NavigationHelper.PushAsync (App.Navigation, new MyInfoListPage () , false);
		}

		async void Share_Tapped (object sender, EventArgs e)
		{
			await NavigationHelper.PushAsync (App.Navigation, new MyShare () , false);
		}

		async void Settings_Tapped (object sender, EventArgs e)
		{
			await NavigationHelper.PushAsync (App.Navigation, new SettingPage () , false);
		}

		async void Device_Tapped (object sender, EventArgs e)
		{
			await NavigationHelper.PushAsync (App.Navigation, new DeviceNetworkingConfiguration () , false);
		}

		async void About_Tapped (object sender, EventArgs e)
		{
			await NavigationHelper.PushAsync (App.Navigation, new AboutPage() , false);
		}
	}
}
