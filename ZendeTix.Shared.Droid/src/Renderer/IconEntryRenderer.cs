/*
 * Renderer for IconEntry that shows the element's Icon as the left drawable of the EditText. The
 * icon is set when the element attaches and again whenever the Icon property changes. An empty
 * icon clears all compound drawables.
 */
using System.ComponentModel;
using System.IO;
using ZendeTix.Core.Control;
using ZendeTix.Shared.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ZendeTix.Core.Control.IconEntry), typeof(IconEntryRenderer))]
namespace ZendeTix.Shared.Droid.Renderer
{
    public class IconEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            var view = (IconEntry)Element;
            if (view != null)
            {
                SetIcon(view);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            var view = (IconEntry)Element;
            // Only changes to Icon re-run SetIcon; all other properties are left to the base
            // renderer.
            if (e.PropertyName == IconEntry.IconProperty.PropertyName)
            {
                SetIcon(view);
            }
        }

        private void SetIcon(IconEntry view)
        {
            if (!string.IsNullOrEmpty(view.Icon))
            {
                // The icon value is reduced to a file name without extension, so "search.png"
                // becomes the field name "search". Reflection then reads that field's integer ID
                // from Resource.Drawable. A name with no matching field makes GetField return
                // null, and GetValue then throws.
                var IconId = (int)typeof(Resource.Drawable).GetField(Path.GetFileNameWithoutExtension(view.Icon)).GetValue(null);
                Control.SetCompoundDrawablesWithIntrinsicBounds(IconId, 0, 0, 0);
            }
            else
            {
                Control.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
            }
        }
    }
}
