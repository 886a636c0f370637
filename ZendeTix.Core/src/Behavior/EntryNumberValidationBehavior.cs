/*
 * Flags non-numeric input in an Entry by colouring its text red, checking each new value with
 * ValidateHelper.IsNumber.
 */
using Xamarin.Forms;
using ZendeTix.Core.Util;

namespace ZendeTix.Core.Behavior
{
    public class EntryNumberValidationBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            // Only the colour changes and the text itself is kept; a valid value restores the
            // default colour.
            bool isValid = ValidateHelper.IsNumber(args.NewTextValue);
            ((Entry)sender).TextColor = isValid ? Color.Default : Color.Red;
        }
    }
}
