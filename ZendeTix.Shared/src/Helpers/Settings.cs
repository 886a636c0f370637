using Plugin.Settings.Abstractions;
using Plugin.Settings;

namespace ZendeTix.Shared.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Storage key; renaming it orphans previously saved values.
        /// </summary>
        private const string SettingsKey = "settings_key";
        private static readonly string SettingsDefault = string.Empty;

        /// <summary>
        /// Looked up on every access rather than cached, so each read and write goes to the current
        /// platform settings store.
        /// </summary>
        static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        #region Setting Constants

        public static string GeneralSettings
        {
            // Returns SettingsDefault (empty) when the key was never written.
            get { return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault); }
            set { AppSettings.AddOrUpdateValue(SettingsKey, value); }
        }

        #endregion


    }
}
