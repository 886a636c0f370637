/*
 * Page that shows a video element declared in its XAML, either left idle or started at once from a
 * given URL.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendeTix.Core.FormsVideoLibrary;

namespace ZendeTix.Shared.Page
{
	public partial class PlayVideoResourcePage : ContentPage
	{
        public PlayVideoResourcePage()
        {
            InitializeComponent();
        }
        public PlayVideoResourcePage(string url) {
            InitializeComponent();
            // The video field is created by InitializeComponent, so that call must come first or
            // the field is still null.
            video.Source = VideoSource.FromUri(url);
            video.Play();
        }
    }
}
