// Stand-in for the Xam.Plugin.Media package (not served here): the phone's camera and gallery.
// There is no camera; a pick returns the file whose path the host or a test put in NextPick.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Full, Small, Medium, Large, Custom }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CustomPhotoSize { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) => Path = path;
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
        public void Dispose() { }
    }
}

namespace Plugin.Media
{
    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        // The file the user picks next in the gallery; null means the user cancels.
        public static string NextPick { get; set; }

        public bool IsCameraAvailable => false;
        public bool IsTakePhotoSupported => false;
        public bool IsPickPhotoSupported => true;
        public bool IsPickVideoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult<MediaFile>(null);

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Pick();

        public Task<MediaFile> PickVideoAsync() => Pick();

        static Task<MediaFile> Pick()
        {
            var path = NextPick;
            NextPick = null;
            return Task.FromResult(path == null ? null : new MediaFile(path));
        }
    }
}
