/*
 * Tab container page that adds a Color bindable property, stored in the bindable property system
 * so styles and bindings can set it; its default is default(Color).
 */
using Xamarin.Forms;

namespace ZendeTix.Shared.Page
{
    public class HomeTabbedPage : TabbedPage
    {
        /// <summary>
        /// Defaults to one-way binding, so bound sources push values into the page but never read
        /// back.
        /// </summary>
        public static readonly BindableProperty SelectedColorProperty = BindableProperty.Create(nameof(SelectedColor), typeof(Color), typeof(HomeTabbedPage), default(Color), BindingMode.OneWay);

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }
    }
}
