using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZendeTix.Core.Helper;

namespace ZendeTix.Core.Extension
{
    public static class Extensions
    {
        public static int ToInt(this object value) => ConvertHelper.ObjToInt(value);

        public static double Clamp(this double value, double min, double max) => Math.Max(min, Math.Min(max, value));

        public static T Deserialize<T>(this string json) => JsonHelper.Deserialize<T>(json);

        /// <summary>
        /// Throws with the status and the reply body when the server did not answer with success.
        /// </summary>
        public static async Task EnsureSuccessStatusCodeAsync(this HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode) return;
            var body = response.Content == null ? "" : await response.Content.ReadAsStringAsync();
            throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {body}");
        }

        /// <summary>
        /// The bytes of a stream-backed image (a picked photo); other sources give null.
        /// </summary>
        public static Stream ToStream(this ImageSource source)
        {
            if (source is StreamImageSource streamSource)
                return streamSource.Stream(System.Threading.CancellationToken.None).Result;
            if (source is FileImageSource fileSource)
                return File.OpenRead(fileSource.File);
            return null;
        }
    }
}
