/*
 * Helpers that turn an Android image Uri into a file-system path, decode and shrink image files,
 * and write bitmaps to a PNG stream. LoadAndResizeBitmap decodes a file at half resolution and
 * passes the result to ImageCompressL. ImageCompressL shrinks any bitmap whose width or height is
 * over a bound derived from maxSize. BitmapToImageSource is a separate last step that writes a
 * bitmap to a MemoryStream positioned for reading. No state is shared between the methods.
 */
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Provider;
using System;
using ZendeTix.Core;
using System.IO;
using ZendeTix.Core.Util;

namespace ZendeTix.Shared.Droid.Extensions
{
    public static class ImageExtensions
    {
        public static Bitmap CompressImage(Bitmap beforBitmap, long MaxKB)
        {

            return null;
        }


        /// <summary>
        /// Resolves a path from the Uri scheme. For "file", it returns the local path parsed by
        /// System.Uri. For "content", it returns the MediaStore Data column of the first row the
        /// resolver returns. For any other scheme, it returns null.
        /// </summary>
        public static string GetLocalPhotoPath(this Android.Net.Uri uri, Context context)
        {
            if (uri.Scheme == "file")
            {
                return new Uri(uri.ToString()).LocalPath;
            }
            else if (uri.Scheme == "content")
            {
                ICursor cursor = null;
                try
                {
                    cursor = context.ContentResolver.Query(uri, null, null, null, null);
                    // A null cursor or an empty result set both yield null, and the finally block
                    // still runs on this early return.
                    if (cursor == null || !cursor.MoveToNext())
                    {
                        return null;
                    }
                    // GetColumnIndex returns -1 when the provider has no Data column, so realPath
                    // stays null in that case.
                    int dataIndex = cursor.GetColumnIndex(MediaStore.Images.ImageColumns.Data);
                    string realPath = null;
                    if (dataIndex != -1)
                    {
                        realPath = cursor.GetString(dataIndex);
                    }
                    return realPath;
                }
                finally
                {
                    // The cursor is closed on every exit from the try, including the early null
                    // return and any exception thrown by the query.
                    if (cursor != null)
                    {
                        cursor.Close();
                        cursor.Dispose();
                    }
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 加载并调整位图 在调整之前
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="maxSize">限制图片大小</param>
        /// <returns></returns>
        public static Bitmap LoadAndResizeBitmap(this string fileName, int? maxSize)
        {
            // A null limit falls back to 300, which ImageCompressL turns into a side bound of
            // about 548 pixels.
            if (maxSize == null)
                maxSize = 300;

            // InSampleSize 2 makes the decoder return half the width and height, so a 4000×3000
            // file decodes to 2000×1500. ImageCompressL then scales that by min(547.7/2000,
            // 547.7/1500) ≈ 0.274, giving about 548×411.
            var options = new BitmapFactory.Options
            {
                InJustDecodeBounds = false,
                InSampleSize = 2
            };
            Bitmap bitmap = BitmapFactory.DecodeFile(fileName, options);
            // DecodeFile returns null when the file is missing or cannot be decoded, and that null
            // is passed straight back to the caller.
            if (bitmap == null)
                return null;


            return ImageCompressL(bitmap, maxSize.Value);
        }

        public static Bitmap ImageCompressL(Bitmap bitmap, int maxSize)
        {
            // The bound is the square root of maxSize*1000. With the longer side scaled down to
            // this value, the area stays within maxSize*1000 pixels.
            double maxSide = Math.Sqrt(maxSize * 1000);

            // Bitmaps whose sides are both within the bound are returned unchanged as the same
            // instance.
            if (bitmap.Width > maxSide || bitmap.Height > maxSide)
            {
                Matrix matrix = new Matrix();

                // Min picks the smaller of the two ratios, so the longer side lands at about 548
                // while the shorter one goes below it. A 2000×1000 bitmap becomes about 548×274.
                double scale = Math.Min(maxSide / bitmap.Width, maxSide / bitmap.Height);

                matrix.PostScale((float)scale, (float)scale);

                bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height,
                 matrix, true);//建立新的位图，其内容是对原始位图以矩阵矩阵的描述进行变换后的结果。
            }
            return bitmap;
        }


        public static MemoryStream BitmapToImageSource(this Bitmap bitmap)
        {


            var memoryStream = new MemoryStream();

            // When the check fails, the stream is returned empty at position 0.
            if (bitmap.IsNotNullOrEmpty())
            {
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, memoryStream);
                // Compress leaves the position at the end of the written data, so it is rewound
                // for readers to start at the first byte.
                memoryStream.Seek(0, SeekOrigin.Begin);
            }


            return memoryStream;
        }
    }
}
