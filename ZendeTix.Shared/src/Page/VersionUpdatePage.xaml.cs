using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared.Page
{
    /// <summary>
    /// Page: Version Update
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VersionUpdatePage : PopupPage
    {
        /// <summary>
        /// Run by the Update Now button; it may be null, in which case the button does nothing.
        /// </summary>
        Action actionCallBack;
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ZendeTix.Shared.Page.VersionUpdatePage"/> class.
        /// </summary>
        public VersionUpdatePage(Action actionCallBack = null)
        {
            InitializeComponent();
            // Keeps the popup content clear of the notch and home indicator on iOS.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            this.actionCallBack = actionCallBack;
        }

        /// <summary>
        /// Returning false keeps the popup open when the dim background is tapped, so the update
        /// action is the only way out.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            // return true if you don't want to close this popup page when a back button is pressed
            return true;
        }

        /// <summary>
        /// Update Now button clicked
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Event arguments.</param>
        void UpdateNow_Clicked(object sender, EventArgs e)
        {
            // The popup does not close itself here; the callback decides what happens next.
            actionCallBack?.Invoke();
        }
    }
}
