// Stand-in for Mono.Android's Android.Views, Android.Views.InputMethods, Android.Text,
// Android.Util and Android.Widget (Android cannot run here): only the members this app calls.
// Views keep their state (text, drawables, listeners) and do not draw. Toast.Show prints
// "Toast: <text>" and appends the text to Toast.Shown. DispatchTouchEvent, RequestFocus,
// ClearFocus and OnEditorAction are how a host touches, focuses or presses the IME key.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views
{
    public interface IViewParent { }

    public class View : Java.Lang.Object
    {
        IOnTouchListener touchListener;

        public View(Context context) { Context = context; }

        public Context Context { get; }
        public IViewParent Parent { get; internal set; }
        public int Width { get; set; }
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public bool IsFocused { get; private set; }

        /// <summary>
        /// Ignores the colour in this stub; on Android it sets a colour drawable as the view's
        /// background.
        /// </summary>
        public virtual void SetBackgroundColor(Android.Graphics.Color color) { }

        /// <summary>
        /// Always false here, whereas on Android a clickable or long-clickable view consumes the
        /// touch and returns true.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        public void SetOnTouchListener(IOnTouchListener l) { touchListener = l; }

        /// <summary>A touch: the touch listener first, then OnTouchEvent.</summary>
        public bool DispatchTouchEvent(MotionEvent e) => (touchListener != null && touchListener.OnTouch(this, e)) || OnTouchEvent(e);

        public event EventHandler<FocusChangeEventArgs> FocusChange;
        /// <summary>
        /// Always succeeds here and leaves other views focused; on Android it can return false, and
        /// only one view per window holds focus.
        /// </summary>
        public bool RequestFocus() { SetFocused(true); return true; }
        public void ClearFocus() { SetFocused(false); }
        void SetFocused(bool focused)
        {
            if (IsFocused == focused) return;
            IsFocused = focused;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        /// <summary>
        /// There is no check that the child already has a parent, unlike Android, which throws
        /// IllegalStateException.
        /// </summary>
        public void AddView(View child) { children.Add(child); child.Parent = this; }
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float x;
        MotionEvent(MotionEventActions action, float x) { Action = action; this.x = x; }
        /// <summary>
        /// Keeps only the action and x; the times, y and meta state that Android stores are
        /// dropped.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action, x);
        public MotionEventActions Action { get; }
        /// <summary>Relative to the touched view.</summary>
        public float GetX() => x;
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, PointerDown = 5, PointerUp = 6 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Top = 48, Bottom = 80, Center = 17 }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }
}

namespace Android.Text
{
    public interface IEditable : Java.Lang.ICharSequence { }

    public interface ITextWatcher : IJavaObject
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }
        public float Density { get; set; }
    }
}

namespace Android.Widget
{
    using Android.Views;
    using Android.Views.InputMethods;

    public class TextView : View
    {
        string text = "";
        readonly List<Android.Text.ITextWatcher> watchers = new List<Android.Text.ITextWatcher>();
        readonly Drawable[] compound = new Drawable[4];

        public TextView(Context context) : base(context) { }

        /// <summary>Setting the text replaces it whole and tells every text watcher, as Android does.</summary>
        public string Text
        {
            get { return text; }
            set
            {
                var old = text;
                var now = value ?? "";
                foreach (var w in watchers.ToArray()) w.BeforeTextChanged(new CharSequence(old), 0, old.Length, now.Length);
                text = now;
                foreach (var w in watchers.ToArray()) w.OnTextChanged(new CharSequence(now), 0, old.Length, now.Length);
                foreach (var w in watchers.ToArray()) w.AfterTextChanged(new CharSequence(now));
            }
        }

        public GravityFlags Gravity { get; set; }
        public ImeAction ImeOptions { get; set; }
        public string ImeActionLabel { get; private set; }
        /// <summary>
        /// The action id is ignored in this stub; Android keeps it as the id of the IME action key.
        /// </summary>
        public void SetImeActionLabel(string label, ImeAction actionId) { ImeActionLabel = label; }

        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>The IME action key was pressed.</summary>
        public void OnEditorAction(ImeAction actionCode) => EditorAction?.Invoke(this, new EditorActionEventArgs(true, actionCode));

        public void AddTextChangedListener(Android.Text.ITextWatcher watcher) { watchers.Add(watcher); }

        /// <summary>Resource ids, 0 for none; each drawable is 48x48.</summary>
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
            compound[0] = Resolve(left); compound[1] = Resolve(top); compound[2] = Resolve(right); compound[3] = Resolve(bottom);
        }

        /// <summary>Start/end are left/right (left-to-right layout).</summary>
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom) => SetCompoundDrawablesWithIntrinsicBounds(start, top, end, bottom);

        public Drawable[] GetCompoundDrawables() => (Drawable[])compound.Clone();

        /// <summary>
        /// Any nonzero id gives a blank drawable; Android loads the resource and throws for an
        /// unknown id.
        /// </summary>
        static Drawable Resolve(int id) => id == 0 ? null : new Drawable { Bounds = new Android.Graphics.Rect(0, 0, 48, 48) };

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId) { Handled = handled; ActionId = actionId; }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
        }

        sealed class CharSequence : Java.Lang.Object, Android.Text.IEditable
        {
            readonly string value;
            public CharSequence(string value) { this.value = value; }
            public int Length() => value.Length;
            public override string ToString() => value;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context) { }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        /// <summary>Every text shown, oldest first (host/test view).</summary>
        public static List<string> Shown { get; } = new List<string>();

        readonly string text;
        Toast(string text) { this.text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show()
        {
            Console.WriteLine("Toast: " + text);
            lock (Shown) Shown.Add(text);
        }
    }
}
