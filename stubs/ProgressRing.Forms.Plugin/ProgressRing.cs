// Stand-in for the ProgressRing.Forms.Plugin package (not served here): a ProgressBar (Progress 0..1)
// that also holds the ring thickness and colour the app's XAML sets. The XAML names the namespace
// ProgressRingControl.Forms.Plugin in assembly ProgressRing.Forms.Plugin.
using Xamarin.Forms;

namespace ProgressRingControl.Forms.Plugin
{
    public class ProgressRing : ProgressBar
    {
        public static readonly BindableProperty RingThicknessProperty = BindableProperty.Create(
            nameof(RingThickness), typeof(double), typeof(ProgressRing), 5.0);

        public static readonly BindableProperty RingProgressColorProperty = BindableProperty.Create(
            nameof(RingProgressColor), typeof(Color), typeof(ProgressRing), Color.Default);

        public double RingThickness
        {
            get => (double)GetValue(RingThicknessProperty);
            set => SetValue(RingThicknessProperty, value);
        }

        public Color RingProgressColor
        {
            get => (Color)GetValue(RingProgressColorProperty);
            set => SetValue(RingProgressColorProperty, value);
        }
    }
}
