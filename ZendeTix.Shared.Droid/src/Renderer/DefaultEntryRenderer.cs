/*
 * Android renderer for DefaultEntry. It removes the EditText background, centres text vertically,
 * and maps the element's ReturnType to the keyboard action button and its label. When that button
 * is pressed, it raises the element's Completed event.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZendeTix.Shared.Droid.Renderer;
using ZendeTix.Core.Control;
using Android.Widget;
using ReturnType = ZendeTix.Core.Control.ReturnType;

[assembly: ExportRenderer(typeof(ZendeTix.Core.Control.DefaultEntry), typeof(DefaultEntryRenderer))]

namespace ZendeTix.Shared.Droid.Renderer
{
    public class DefaultEntryRenderer : EntryRenderer
    {
        public DefaultEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
 
            // A transparent background removes the default underline drawn by the native EditText.
            Control?.SetBackgroundColor(Android.Graphics.Color.Transparent);
            Control.Gravity = Android.Views.GravityFlags.CenterVertical;

            var cEntry = Element as DefaultEntry;
            // The keyboard setup runs only for a DefaultEntry with a native control present.
            if (Control != null && cEntry != null)
            {  
                SetKeyboardButtonType(cEntry.ReturnType);

                Control.EditorAction += delegate (object sender, TextView.EditorActionEventArgs args)
                {
                    // Every action except Next drops focus before Completed is raised. With Next,
                    // focus stays on the entry.
                    if (cEntry?.ReturnType != ReturnType.Next)
                    {
                        cEntry?.Unfocus();
                    }
                   cEntry?.InvokeCompleted();
                };
            }
        }

        /// <summary>
        /// Go and Next get English labels, while Send and Search get Chinese labels. Done and any
        /// other ReturnType value fall to the default case, which uses the Done action.
        /// </summary>
        void SetKeyboardButtonType(ReturnType returnType)
        {
            switch (returnType)
            {
                case ReturnType.Go:
                    Control.ImeOptions = Android.Views.InputMethods.ImeAction.Go;
                    Control.SetImeActionLabel("Go", Android.Views.InputMethods.ImeAction.Go);
                    break;
                case ReturnType.Next:
                    Control.ImeOptions = Android.Views.InputMethods.ImeAction.Next;
                    Control.SetImeActionLabel("Next", Android.Views.InputMethods.ImeAction.Next);
                    break;
                case ReturnType.Send:
                    Control.ImeOptions = Android.Views.InputMethods.ImeAction.Send;
                    Control.SetImeActionLabel("发送", Android.Views.InputMethods.ImeAction.Send);
                    break;
                case ReturnType.Search:
                    Control.ImeOptions = Android.Views.InputMethods.ImeAction.Search;
                    Control.SetImeActionLabel("搜索", Android.Views.InputMethods.ImeAction.Search);
                    break;
                default:
                    Control.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
                    Control.SetImeActionLabel("完成", Android.Views.InputMethods.ImeAction.Done);
                    break;
            }
        }
    }
}
