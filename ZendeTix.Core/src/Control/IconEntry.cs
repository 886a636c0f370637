/*
 * Entry with an extra bindable Icon string that is empty by default and bound two-way; nothing in
 * this class reads the value.
 */
using Xamarin.Forms;

namespace ZendeTix.Core.Control
{
    /// <summary>
    /// 图片输入框
    /// </summary>
    public class IconEntry : Entry
    {
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(string),typeof(IconEntry),string.Empty, BindingMode.TwoWay);

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
    }
}
