// Stand-in for Xamarin.Forms.Platform.Android (the Forms Android platform; Android cannot run
// here): the image source handlers that load a Forms ImageSource as an Android Bitmap. A file is
// read from the file system, a stream is read whole, a URI is downloaded.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;

namespace Xamarin.Forms.Platform.Android
{
    public interface IImageSourceHandler : IRegisterable
    {
        Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken));
    }

    public sealed class FileImageSourceHandler : IImageSourceHandler
    {
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken))
        {
            // Only a file path is decoded: a name with no such file gives a null bitmap here,
            // while Xamarin.Forms falls back to an app drawable resource of that name.
            var file = (imagesource as FileImageSource)?.File;
            return Task.FromResult(string.IsNullOrEmpty(file) ? null : BitmapFactory.DecodeFile(file, null));
        }
    }

    public sealed class StreamImagesourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken))
        {
            var source = imagesource as StreamImageSource;
            if (source?.Stream == null)
                return null;
            using (var stream = await source.Stream(cancelationToken).ConfigureAwait(false))
                return stream == null ? null : Decode(stream);
        }

        internal static Bitmap Decode(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            var bytes = ms.ToArray();
            return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
        }
    }

    public sealed class ImageLoaderSourceHandler : IImageSourceHandler
    {
        static readonly HttpClient http = new HttpClient();

        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken))
        {
            var uri = (imagesource as UriImageSource)?.Uri;
            if (uri == null)
                return null;
            // This downloads the image every time, where Forms reads it through the
            // UriImageSource's own stream and cache.
            var response = await http.GetAsync(uri, cancelationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return null;
            using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                return StreamImagesourceHandler.Decode(stream);
        }
    }
}
