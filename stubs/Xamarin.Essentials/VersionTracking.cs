// Stand-in for Xamarin.Essentials VersionTracking (the served package throws off-device): the app's
// version and build as the host sets them, by default "1.0" and "1".
namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static string CurrentVersion { get; set; } = "1.0";

        public static string CurrentBuild { get; set; } = "1";
    }
}
