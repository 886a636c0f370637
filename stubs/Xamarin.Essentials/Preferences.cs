// Stand-in for Xamarin.Essentials Preferences (the served package throws off-device): key/value
// settings kept in preferences.json under $ZENDETIX_HOME (default ~/.zendetix). Only the overloads
// this app calls: string, int and DateTime.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();

        static string FilePath => Path.Combine(Environment.GetEnvironmentVariable("ZENDETIX_HOME")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zendetix"), "preferences.json");

        public static string Get(string key, string defaultValue) => Read(key) ?? defaultValue;

        public static int Get(string key, int defaultValue) =>
            int.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public static DateTime Get(string key, DateTime defaultValue) =>
            DateTime.TryParse(Read(key), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value) ? value : defaultValue;

        /// <summary>A null value removes the key, so the next Get returns its default.</summary>
        public static void Set(string key, string value) => Write(key, value);

        public static void Set(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, DateTime value) => Write(key, value.ToString("o", CultureInfo.InvariantCulture));

        static Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            // DateParseHandling.None keeps stored dates as the exact text written.
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path),
                new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })
                ?? new Dictionary<string, string>();
        }

        static string Read(string key)
        {
            lock (gate)
                return Load().TryGetValue(key, out var value) ? value : null;
        }

        static void Write(string key, string value)
        {
            lock (gate)
            {
                var all = Load();
                if (value == null)
                    all.Remove(key);
                else
                    all[key] = value;
                var path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Every Set reads and then rewrites the whole file under the lock, while
                // Xamarin.Essentials writes to the platform's settings store (SharedPreferences on
                // Android) instead of a JSON file.
                File.WriteAllText(path, JsonConvert.SerializeObject(all, Formatting.Indented));
            }
        }
    }
}
