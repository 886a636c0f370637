/*
 * Serves display texts from an embedded resource table; each static property reads the entry keyed
 * by its own name, in the current UI culture.
 */
using System.Resources;

namespace ZendeTix.Core.Resx
{
    /// <summary>
    /// The few texts the Core controls and the service client show, from AppResources.resx.
    /// </summary>
    public class AppResources
    {
        /// <summary>
        /// The base name must equal the resource's namespace-qualified name, or lookups throw
        /// MissingManifestResourceException.
        /// </summary>
        static readonly ResourceManager resourceManager =
            new ResourceManager("ZendeTix.Core.Resx.AppResources", typeof(AppResources).Assembly);

        /// <summary>
        /// Renaming a property changes the key it reads.
        /// </summary>
        public static string Language_GetCode => resourceManager.GetString(nameof(Language_GetCode));
        public static string Language_Second => resourceManager.GetString(nameof(Language_Second));
        public static string Language_Cancel => resourceManager.GetString(nameof(Language_Cancel));
        public static string Language_NetworkExceptionPleaseTryAgainLater => resourceManager.GetString(nameof(Language_NetworkExceptionPleaseTryAgainLater));
        public static string Language_ASystemException => resourceManager.GetString(nameof(Language_ASystemException));
    }
}
