using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using ZendeTix.Core.Interface;

[assembly: Dependency(typeof(ZendeTix.Droid.Service.MediaPickerService_Droid))]
namespace ZendeTix.Droid.Service
{
    /// <summary>
    /// Picks a photo from the gallery.
    /// </summary>
    public class MediaPickerService_Droid : IMediaPickerService
    {
        /// <summary>
        /// maxSize limits only photos taken with the camera. Photos picked from the gallery stay at
        /// full size.
        /// </summary>
        public async Task<MediaPickerFile> SelectPhotoAsync(bool takePhoto, int maxSize)
        {
            // The media plugin must finish initializing before it can take or pick a photo.
            await CrossMedia.Current.Initialize();
            var file = takePhoto
                ? await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { PhotoSize = PhotoSize.Custom, CustomPhotoSize = maxSize })
                : await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Full });
            // A null file, such as from a cancelled pick, makes the caller receive null rather
            // than an empty result.
            if (file == null) return null;
            return new MediaPickerFile { Source = ImageSource.FromStream(file.GetStream), FileStream = file.GetStream() };
        }
    }
}
