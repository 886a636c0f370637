/*
 * Shows the running app version, prefixed with "Beta" when the API settings select the beta
 * version, and reveals a new-version marker when the app reports one; tapping checks for an update
 * only while that marker is visible.
 */
using ZendeTix.Shared.ViewModel;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();

            // No separator is added, so beta version 1.2 shows as "Beta1.2".
            VersionName.Text = (Helpers.Settings.ApiSettings.Current.CurrentVersion == Helpers.Settings.ApiVersion.Beta ? "Beta" : "") + VersionTracking.CurrentVersion;
            VersionName1.Text = (Helpers.Settings.ApiSettings.Current.CurrentVersion == Helpers.Settings.ApiVersion.Beta ? "Beta" : "") + VersionTracking.CurrentVersion;

            if (App.HasNewVersion)
                newVersion.IsVisible = true;
            else
                VersionName1.HorizontalOptions = LayoutOptions.EndAndExpand;
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (this.newVersion.IsVisible)
            {
                await App.CheckNewVersion();
            }
        }
    }
}
