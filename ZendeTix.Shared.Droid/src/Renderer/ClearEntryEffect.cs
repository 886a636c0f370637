/*
 * A platform effect, registered as "Effects.ClearEntryEffect", that gives an Android EditText a
 * clear button. It attaches an OnTextChangedListener, which shows the end drawable while the field
 * has text. It also attaches a focus handler that removes the drawable when focus is lost.
 */
using System;
using Android.Runtime;
using Android.Widget;
using ZendeTix.Shared.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("Effects")]
[assembly: ExportEffect(typeof(ClearEntryEffect), "ClearEntryEffect")]

namespace ZendeTix.Shared.Droid.Renderer
{
    public class ClearEntryEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            ConfigureControl();
        }

        protected override void OnDetached()
        {

        }

        private void ConfigureControl()
        {
            // The cast requires the effect to be attached to an element whose native control is an
            // EditText. Any other control throws InvalidCastException here.
            var editText = (EditText)base.Control;
            var listener = new OnTextChangedListener(editText);
            editText.AddTextChangedListener(listener);
            editText.FocusChange += new EventHandler<Android.Views.View.FocusChangeEventArgs>(EditText_FocusChange);
        }

        private void EditText_FocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            var cEditText = (EditText)sender;

            // Only focus loss is handled. On regaining focus, the button reappears only once the
            // text changes again.
            if (!e.HasFocus)
            {
                // Hide the button if it is not focused.
                cEditText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
            }
        }
    }
}
