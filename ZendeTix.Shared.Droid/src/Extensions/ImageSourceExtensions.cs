/*
 * Loads a Xamarin.Forms ImageSource into an Android Bitmap by choosing the platform handler that
 * matches its concrete type. A blocking wrapper then wraps that bitmap in a Drawable for native
 * views.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ZendeTix.Shared.Droid.Extensions
{
    public static class ImageSourceExtensions
    {
        internal static async Task<Bitmap> GetImageFromImageSource(this ImageSource imageSource)
        {
            IImageSourceHandler handler;

            // Handler choice follows the concrete subtype: file, stream or URI. Any other
            // ImageSource subtype throws NotImplementedException.
            if (imageSource is FileImageSource)
            {
                handler = new FileImageSourceHandler();
            }
            else if (imageSource is StreamImageSource)
            {
                handler = new StreamImagesourceHandler();
            }
            else if (imageSource is UriImageSource)
            {
                handler = new ImageLoaderSourceHandler();
            }
            else
            {
                throw new NotImplementedException();
            }

            // The global Forms.Context serves as the Android context the handler loads with.
            return await handler.LoadImageAsync(imageSource, Forms.Context);
        }

        internal static Drawable GetDrawableFromImageSource(this ImageSource source)
        {
            // Runs the async load on the thread pool and blocks on Result; called on the UI thread,
            // this waits for the load to finish.
            var bitmap = Task.Run(() => GetImageFromImageSource(source)).Result;
            return new BitmapDrawable(bitmap);
        }
    }
}
