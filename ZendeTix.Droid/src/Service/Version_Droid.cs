using ZendeTix.Core.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(ZendeTix.Droid.Service.Version_Droid))]
namespace ZendeTix.Droid.Service
{
    /// <summary>
    /// The installed package's version name and code.
    /// </summary>
    public class Version_Droid : IVersion
    {
        /// <summary>
        /// Queried from the package manager on every access. Flags 0 asks for no extra package
        /// data.
        /// </summary>
        static Android.Content.PM.PackageInfo Info =>
            Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0);

        public string GetAssemblyVersion() => Info.VersionName;

        public int GetAssemblyVersionCode() => Info.VersionCode;
    }
}
