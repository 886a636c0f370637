/*
 * A BoxView with one extra bindable property, CornerRadius, a double that defaults to 0.0 and
 * binds one-way by default.
 */
using Xamarin.Forms;

namespace ZendeTix.Core.Control
{
	public class RoundedBox : BoxView
	{
		public static readonly BindableProperty CornerRadiusProperty =
			BindableProperty.Create ("CornerRadius", typeof(double), typeof(RoundedBox), 0.0, BindingMode.OneWay, null, null, null, null, null);

		public double CornerRadius {
			get {
				return (double)GetValue (CornerRadiusProperty);
			}
			set {
				SetValue (CornerRadiusProperty, value);
			}
		}
	}
}
