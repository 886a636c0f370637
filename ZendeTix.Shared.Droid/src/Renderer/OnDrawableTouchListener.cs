using System;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Java.Lang;
using ZendeTix.Shared.Droid.Renderer;

namespace ZendeTix.Shared.Droid.Renderer
{
    /// <summary>
    /// Clears the EditText when a touch is released over its end drawable.
    /// </summary>
    public class OnDrawableTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        public bool OnTouch(View v, MotionEvent e)
        {
            if (v is EditText && e.Action == MotionEventActions.Up)
            {
                EditText editText = (EditText)v;
                if (editText.Text != null)
                {
                    editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.icon_closed, 0);
                }
                // Index 2 of the compound drawables is the right slot. GetX is relative to the
                // view itself, so it is compared with the view's own width.
                if (editText.GetCompoundDrawables()[2] != null && e.GetX() >= (editText.Width - editText.GetCompoundDrawables()[2].Bounds.Width()))
                {
                    editText.Text = string.Empty;

                    // Returning true consumes the touch so the release does not also move the
                    // cursor.
                    return true;
                }
            }
            return false;
        }
    }
}
