/*
 * Takes a photo with the camera or picks one from the gallery through the Plugin.Media CrossMedia
 * API, and reads the result fully into a byte array. Both methods store the bytes in the shared
 * _buffer field, which Photo and PhotoSize then expose, so those properties describe the photo
 * that was read last. A cancelled capture or pick returns null and leaves _buffer unchanged.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media;

namespace ZendeTix.Core
{
    public class CameraHelper
    {
        /// <summary>
        /// Used as exception messages, so callers can match a caught Exception's Message against
        /// these fields.
        /// </summary>
        public string NO_CAMERA_AVAILABLE = "No camera available";

        public string NO_RIGHT_TO_PICK_PHOTO = "No right to pick photo";

        byte[] _buffer;

        private int KB = 1024;

        /// <summary>
        /// Initializes the media plugin first, throws when the camera or photo capture is
        /// unavailable, and requests a Small photo with customPhotoSize passed through.
        /// </summary>
        public async Task<byte[]> TakePhotoAsync(int customPhotoSize = 99)
        {
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported) {
				
                throw new Exception(NO_CAMERA_AVAILABLE);
            }

            using (var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                CustomPhotoSize = customPhotoSize
            }))
            {
                if (file == null)
                {
                    return null;
                }

                using (Stream stream = file.GetStream())
                {
                    _buffer = new byte[stream.Length];
                    await stream.ReadAsync(_buffer, 0, Convert.ToInt32(stream.Length));
                    file.Dispose();
                }
            }

            return _buffer;
        }

        public async Task<byte[]> PickPhotoAsync()
        {
            if (!CrossMedia.Current.IsPickPhotoSupported) {
                throw new Exception(NO_RIGHT_TO_PICK_PHOTO);
            }

            using (var file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
            { 
                PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small
            }))
            {
                if (file == null)
                {
                    return null;
                }

                using (Stream stream = file.GetStream())
                {
                    _buffer = new byte[stream.Length];
                    await stream.ReadAsync(_buffer, 0, Convert.ToInt32(stream.Length));
                    file.Dispose();
                }
            }

            return _buffer;
        }

        /// <summary>
        /// Each read wraps the same bytes in a new MemoryStream, so every caller gets its own
        /// position and can dispose it independently.
        /// </summary>
        public Stream Photo { 
            get { return _buffer == null ? null : new MemoryStream(_buffer); }
        }

        /// <summary>
        /// Size in kilobytes rounded to two decimals, so 1536 bytes gives 1.5; -1 means no photo
        /// has been read yet.
        /// </summary>
        public double PhotoSize { 
            get { return _buffer == null ? -1 : ByteConversionGBMBKB(_buffer.Length); }
        }

        private double ByteConversionGBMBKB(Int64 length)
        {
            return Math.Round((float)length / (float)(KB), 2);
        }
    }
}
