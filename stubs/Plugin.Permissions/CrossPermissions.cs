// Stand-in for the Plugin.Permissions package (not served here): the phone's permission prompt. There
// is no prompt off the phone, so every permission is answered Granted.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        Location,
        Storage,
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted,
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(PermissionStatus.Granted);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
            Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => PermissionStatus.Granted));

        /// <summary>Would open the phone's settings screen for this app; here it says so on the console.</summary>
        public void OpenAppSettings()
        {
            Console.WriteLine("Permissions: open app settings");
        }
    }
}
