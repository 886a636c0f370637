using ZendeTix.Core.Helper;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace ZendeTix.Core.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Every general setting is kept as one string under this single key.
        /// </summary>
        const string SettingsKey = "settings_key";
        static readonly string SettingsDefault = string.Empty;

        /// <summary>
        /// Looked up on each access, so it needs the platform settings plugin set up before first
        /// use.
        /// </summary>
        static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        #region Setting Constants

        /// <summary>
        /// general settings of zendetix app
        /// </summary>
        public static string GeneralSettings
        {
            // Returns an empty string when nothing has been stored yet, so callers must handle
            // empty rather than null.
            get { return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault); }
            // Overwrites the whole stored string; callers must merge any partial changes first.
            set { AppSettings.AddOrUpdateValue(SettingsKey, value); }
        }

        #endregion
    }
}
