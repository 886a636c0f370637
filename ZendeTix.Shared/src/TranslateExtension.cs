/*
 * XAML markup extension that turns the resource key in Text into a localized string from the
 * AppResources resource file, falling back to the key itself.
 */
using System;
using System.Text;
using System.Reflection;
using System.Globalization;
using System.Resources;
using Xamarin.Forms;
using ZendeTix.Shared.Resx;
using Xamarin.Forms.Xaml;
using ZendeTix.Core.Interface;

namespace ZendeTix.Shared
{
    [ContentProperty ("Text")]
	public class TranslateExtension : IMarkupExtension{
           private readonly CultureInfo ci = null;

           public TranslateExtension()
           {
            // Only iOS and Android resolve a culture through ILocalize; elsewhere ci stays null
            // and ResourceManager uses the current UI culture.
            if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android")
            {
                ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            }

           }
		const string ResourceId = "ZendeTix.Shared.Resx.AppResources";

		public string Text { get; set; }

		public object ProvideValue (IServiceProvider serviceProvider)
		{
			if (Text == null)
				return string.Empty;

			var translation = ResMgr.Value.GetString (Text, ci);

			if (translation == null)
			{
				translation = Text; // returns the key, which gets displayed to the user
			}
			return translation;
		}
        /// <summary>
        /// One ResourceManager is shared by all instances and built on the first lookup.
        /// </summary>
        static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager> (() =>
                        { return new ResourceManager(ResourceId, typeof (TranslateExtension).GetTypeInfo().Assembly);});
	}
}
