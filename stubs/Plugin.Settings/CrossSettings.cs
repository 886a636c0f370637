// Stand-in for the Xam.Plugins.Settings package (not served here): string settings kept in
// settings.json under $ZENDETIX_HOME (default ~/.zendetix).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        class FileSettings : ISettings
        {
            static string FilePath => Path.Combine(Environment.GetEnvironmentVariable("ZENDETIX_HOME")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zendetix"), "settings.json");

            Dictionary<string, string> Load() => File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();

            public string GetValueOrDefault(string key, string defaultValue) =>
                Load().TryGetValue(key, out var value) ? value : defaultValue;

            /// <summary>
            /// This stub rereads the file on every call and rewrites it whole on every write; on
            /// Android the plugin uses shared preferences.
            /// </summary>
            public bool AddOrUpdateValue(string key, string value)
            {
                var all = Load();
                all[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(all));
                return true;
            }
        }
    }
}
