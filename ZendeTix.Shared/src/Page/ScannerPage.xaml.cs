/*
 * Shows a live camera barcode scanner with a line sweeping down the view, and passes each decoded
 * result to the public callback. The constructor turns on continuous scanning; appearing starts
 * the sweep.
 */
using System;
using ZendeTix.Core.Common;
using ZendeTix.Core.Model;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace ZendeTix.Shared.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScannerPage : ContentPage
    {
        /// <summary>
        /// Set by the caller; while it is null, decoded results are dropped.
        /// </summary>
        public Action<Result> OnScanResult;
        public ScannerPage()
        {
            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            scanner.IsScanning = true;
            scanner.IsAnalyzing = true;
            scanner.AutoFocus();
            // The delay is in milliseconds, so results come at most every two seconds.
            scanner.Options = new ZXing.Mobile.MobileBarcodeScanningOptions { DelayBetweenContinuousScans = 2000 };
            scanner.OnScanResult += Scanner_OnScanResult;

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Device.BeginInvokeOnMainThread(() =>
            {
                // Moves the line from 0 to 240 over 2500 ms in 16 ms frames; the repeat callback
                // returns true, so the sweep restarts.
                new Animation(v => line.TranslationY = v, 0, 240)
                   .Commit(this, "SimpleAnimation", 16, 2500, Easing.Linear, (v, c) => line.TranslationY = 240, () => true);
            });
        }
        void Scanner_OnScanResult(Result result)
        {
            OnScanResult?.Invoke(result);
        }
    }
}
