/*
 * Truncates an Entry's text to MaxLength on every change, hooking TextChanged when attached and
 * unhooking it when detached.
 */
using Xamarin.Forms;

namespace ZendeTix.Core.Behavior
{
    public class EntryLengthValidatorBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create("MaxLength", typeof(int), typeof(EntryLengthValidatorBehavior), 0);

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += bindable_TextChanged;
        }

        void bindable_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text that is non-null and at least MaxLength long is replaced by its first MaxLength
            // characters: with MaxLength 3, "12345" becomes "123"; with the default 0, all text is
            // cleared.
            if (e.NewTextValue != null && e.NewTextValue.Length >= MaxLength)
            {
                ((Entry)sender).Text = e.NewTextValue.Substring(0, MaxLength);
            }
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= bindable_TextChanged;
        }
    }
}
