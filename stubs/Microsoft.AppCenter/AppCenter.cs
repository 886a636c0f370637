// Stand-in for the Microsoft.AppCenter packages (not served here): AppCenter, Crashes, Analytics and
// Distribute with only the members this app uses. Nothing is sent anywhere; TrackError writes the
// error and its properties to the console.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>Starts the given services; here they need no start.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.WriteLine("Crashes.TrackError: " + (exception == null ? "(no exception)" : exception.GetType().FullName + ": " + exception.Message));
            if (properties == null)
                return;
            foreach (var pair in properties)
                Console.WriteLine("  " + pair.Key + " = " + pair.Value);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>Named only as a service type in AppCenter.Start.</summary>
    public static class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Distribute
{
    public static class Distribute
    {
        public static Task SetEnabledAsync(bool enabled) => Task.CompletedTask;
    }
}
