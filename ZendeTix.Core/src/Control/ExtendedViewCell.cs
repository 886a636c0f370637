/*
 * Adds a bindable SelectedBackgroundColor to a list cell, with Color.Default as the default and
 * two-way binding; the cell only stores the value, and nothing in this class reads it.
 */
using Xamarin.Forms;

namespace ZendeTix.Core.Control
{
    /// <summary>
    /// 扩展视图
    /// </summary>
    public class ExtendedViewCell : ViewCell
    {
        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create ("SelectedBackgroundColor", typeof (Color), typeof (ExtendedViewCell), Color.Default, BindingMode.TwoWay);

        /// <summary>
        /// 选中颜色
        /// </summary>
        /// <value>The color of the selected background.</value>
        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue (SelectedBackgroundColorProperty); }
            set { SetValue (SelectedBackgroundColorProperty, value); }
        }
    }
}
