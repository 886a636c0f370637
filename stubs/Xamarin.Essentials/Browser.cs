// Stand-in for Xamarin.Essentials Browser (the served package throws off-device): opening a page
// prints "Browser: <url>" on the console and records the address in LastAddress.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External,
    }

    public static class Browser
    {
        /// <summary>The address last opened, or null.</summary>
        public static string LastAddress { get; set; }

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            LastAddress = uri;
            Console.WriteLine("Browser: " + uri);
            return Task.CompletedTask;
        }
    }
}
