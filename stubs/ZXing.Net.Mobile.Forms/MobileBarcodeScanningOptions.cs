// Stand-in for the ZXing.Net.Mobile package (not served here): the scanning options the app sets.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        /// <summary>Milliseconds between two results of continuous scanning (kept, not applied).</summary>
        public int DelayBetweenContinuousScans { get; set; }
    }
}
