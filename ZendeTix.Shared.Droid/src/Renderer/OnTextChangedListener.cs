using System;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using ZendeTix.Shared.Droid;
using ZendeTix.Shared.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ZendeTix.Shared.Droid.Renderer
{
    /// <summary>
    /// Text watcher that shows the clear icon in the end drawable slot while the field holds
    /// text.
    /// </summary>
    public class OnTextChangedListener : Java.Lang.Object, ITextWatcher
    {
        EditText _editText;

        public OnTextChangedListener(EditText editText)
        {
            _editText = editText;
        }

        public void AfterTextChanged(IEditable s)
        {

        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {

        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            // The total length decides, so a deletion that leaves text behind keeps the icon.
            if (s != null && s.Length() != 0)
            {
                _editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.icon_closed, 0);
                // A new touch listener replaces any earlier one on every non-empty change.
                _editText.SetOnTouchListener(new OnDrawableTouchListener());
            }
            else
            {
                _editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
            }
        }
    }



}
