using System;
using Xamarin.Forms;

namespace ZendeTix.Core.FormsVideoLibrary
{
    /// <summary>
    /// Where a video comes from; a text address converts to a UriVideoSource.
    /// </summary>
    public abstract class VideoSource
    {
        public static VideoSource FromUri(string uri) => new UriVideoSource { Uri = uri };

        public static implicit operator VideoSource(string uri) => uri == null ? null : FromUri(uri);
    }

    public class UriVideoSource : VideoSource
    {
        public string Uri { get; set; }
    }

    /// <summary>
    /// A video view; the platform renderer plays Source when Play is asked for.
    /// </summary>
    public class VideoPlayer : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer));

        public VideoSource Source
        {
            get { return (VideoSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public event EventHandler PlayRequested;

        public void Play() => PlayRequested?.Invoke(this, EventArgs.Empty);
    }
}
