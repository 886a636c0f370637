// Stand-in for the ZXing.Net.Mobile.Forms package (not served here): ZXingScannerPage, which the app
// names only as the type of two fields that are never assigned. The app scans with its own
// ScannerPage around ZXingScannerView.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
    }
}
