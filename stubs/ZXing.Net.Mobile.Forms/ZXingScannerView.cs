// Stand-in for the ZXing.Net.Mobile.Forms package (not served here): the camera scanner view. There
// is no camera: the host (console launcher or a test) hands in the decoded text with RaiseScanResult.
using System;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public bool IsScanning { get; set; }

        public bool IsAnalyzing { get; set; }

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        /// <summary>Raised once per decoded code.</summary>
        public event Action<Result> OnScanResult;

        public void AutoFocus()
        {
        }

        /// <summary>
        /// Delivers a scanned code as the camera would. Returns false, and delivers nothing, while
        /// the view is not scanning and analyzing.
        /// </summary>
        public bool RaiseScanResult(Result result)
        {
            if (!IsScanning || !IsAnalyzing)
                return false;
            OnScanResult?.Invoke(result);
            return true;
        }

        /// <summary>Delivers <paramref name="text"/> as a scanned QR code.</summary>
        public bool RaiseScanResult(string text) =>
            RaiseScanResult(new Result(text, null, null, BarcodeFormat.QR_CODE));
    }
}
