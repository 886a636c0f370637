using System;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared
{
    // You exclude the 'Extension' suffix when using in Xaml markup
    [ContentProperty ("Source")]
	public class ResourceImageExtension : IMarkupExtension{
		public string Source { get; set; }

		public object ProvideValue (IServiceProvider serviceProvider)
		{
			// Without a source there is nothing to load, so a null binding yields no image rather
			// than an error.
			if (Source == null)
				return null;

            // The name must match an embedded resource path, and the second argument is null, so
            // the loading type gives no assembly to search.
            var imageSource = ImageSource.FromResource (Source, (System.Reflection.Assembly)null);

			return imageSource;
		}
	}
}
