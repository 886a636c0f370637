/*
 * Keeps the app's server addresses in device preferences through Xamarin.Essentials Preferences,
 * with a stored value and a compiled default for each of the two API environments. CurrentVersion
 * is also stored, as an integer, and picks the environment. The unsuffixed URL properties read and
 * write whichever per-environment property it selects, so changing CurrentVersion switches all of
 * them at once. A shared instance is reached through Current, and ServiceHostConfigurationFile
 * copies the selected addresses into a dictionary.
 */
using System.Collections.Generic;
using Xamarin.Essentials;

namespace ZendeTix.Shared.Helpers.Settings
{
    public class ApiSettings
    {
        /// <summary>
        /// Backing field for Current; it stays null until the first read of Current creates the
        /// instance.
        /// </summary>
        private static ApiSettings settings;
        public static ApiSettings Current
        {
            // Creates the shared instance on first access. Every property reads and writes
            // Preferences and the class has no instance fields, so any instance would see the same
            // values.
            get { return settings ?? (settings = new ApiSettings()); }
        }

        /// <summary>
        /// Preferences key under which the selected environment is stored as its integer enum
        /// value.
        /// </summary>
        const string CurrentVersionKey = "current_version";
        public ApiVersion CurrentVersion
        {
            get
            {
                // When nothing is stored, the Beta value is the default, so a fresh install starts
                // on Beta.
                switch (Preferences.Get(CurrentVersionKey, (int)ApiVersion.Beta))
                {
                    case (int)ApiVersion.Beta:
                        return ApiVersion.Beta;

                    case (int)ApiVersion.Stable:
                        return ApiVersion.Stable;
                    // A stored integer that matches neither enum member also falls back to Beta
                    // rather than throwing.
                    default:
                        return ApiVersion.Beta;

                }
            }
            // Stores the raw enum integer. No routed property caches anything, so the next read of
            // any of them follows the new environment.
            set { Preferences.Set(CurrentVersionKey, (int)value); }
        }

        /// <summary>
        /// Compiled Beta defaults, returned whenever the matching preference key has never been
        /// set.
        /// </summary>
        const string loginTokenBetaUrl = "https://beta-api.example:7011";
        const string webSocketBetaUrl = "wss://beta-server.example:7021/api/WSChat" ;
        const string webSocketBetaKey = "YOUR_WEBSOCKET_KEY";
        const string mainBetaUrl = "https://beta-api.example:7011/";
        const string downloadBetaUrl = "https://beta-media.example:7031/";

        /// <summary>
        /// Stable defaults, with the same role as the Beta ones above.
        /// </summary>
        const string loginTokenStableUrl = "https://api.example:8251";
        const string webSocketStableUrl = "wss://server.example:8351/api/WSChat";
        const string webSocketStableKey = "YOUR_WEBSOCKET_KEY";
        const string mainStableUrl = "https://api.example:8251";
        const string downloadStableUrl = "https://media.example:8551";

        /// <summary>
        /// Preference keys. nameof makes each key string equal to the constant's own name, so
        /// renaming a constant changes the key, and values already stored under the old name are no
        /// longer read.
        /// </summary>
        const string LoginTokenBetaUrlKey = nameof(LoginTokenBetaUrlKey);
        const string LoginTokenStableUrlKey = nameof(LoginTokenStableUrlKey);
        const string WebSocketBetaUrlKey = nameof(WebSocketBetaUrlKey);
        const string WebSocketStableUrlKey = nameof(WebSocketStableUrlKey);
        const string WebSocketUrlKey = "WebSocketUrl";
        const string MainBetaUrlKey = nameof(MainBetaUrlKey);
        const string MainStableUrlKey = nameof(MainStableUrlKey);
        const string MainUrlKey = nameof(MainUrlKey);
        const string DownloadBetaUrlKey = nameof(DownloadBetaUrlKey);
        const string DownloadStableUrlKey = nameof(DownloadStableUrlKey);
        const string DownloadUrlKey = "DownloadUrl";
        const string IpUrlKey = nameof(IpUrlKey);
        const string VersionCheckUrlKey = nameof(VersionCheckUrlKey);

        /// <summary>
        /// The public-address lookup the start-up address discovery asks first.
        /// </summary>
        public string IpUrl
        {
            // Returns the built-in address until a value is stored under IpUrlKey; a value set
            // here persists across restarts.
            get { return Preferences.Get(IpUrlKey, "http://ip-api.com/"); }
            set { Preferences.Set(IpUrlKey, value); }
        }

        /// <summary>
        /// The release service the Android update check asks for the latest build.
        /// </summary>
        public string VersionCheckUrl
        {
            get { return Preferences.Get(VersionCheckUrlKey, "https://api.fir.im/"); }
            set { Preferences.Set(VersionCheckUrlKey, value); }
        }


        public string LoginTokenBetaUrl
        {
            // The stored value is a base address, and "/Token" is appended on every read.
            get { return $"{Preferences.Get(LoginTokenBetaUrlKey, loginTokenBetaUrl)}/Token"; }
            // Stores the value as given without stripping "/Token". Writing back what the getter
            // returned would make the next read end in "/Token/Token".
            set { Preferences.Set(LoginTokenBetaUrlKey, value); }
        }
        public string LoginTokenStableUrl
        {
            get { return $"{Preferences.Get(LoginTokenStableUrlKey, loginTokenStableUrl)}/Token"; }
            set { Preferences.Set(LoginTokenStableUrlKey, value); }
        }
        /// <summary>
        /// Picks the Beta or Stable token URL by CurrentVersion. The getter and setter use the same
        /// switch, so a value written here is read back from the same environment while
        /// CurrentVersion is unchanged.
        /// </summary>
        public string LoginTokenUrl
        {
            get
            {
                switch (CurrentVersion)
                {
                    case ApiVersion.Beta:
                        return LoginTokenBetaUrl;
                    case ApiVersion.Stable:
                        return LoginTokenStableUrl;
                    // CurrentVersion only ever returns Beta or Stable, so reads through it never
                    // reach this branch.
                    default:
                        return LoginTokenBetaUrl;
                }
            }
            set
            {
                switch (CurrentVersion)
                {
                    case ApiVersion.Beta:
                        LoginTokenBetaUrl = value;
                        break;
                    case ApiVersion.Stable:
                        LoginTokenStableUrl = value;
                        break;
                    default:
                        LoginTokenBetaUrl = value;
                        break;



                }
            }
        }

        public string WebSocketBetaUrl
        {
            get { return Preferences.Get(WebSocketBetaUrlKey, webSocketBetaUrl); }
            set { Preferences.Set(WebSocketBetaUrlKey, value); }
        }
        public string WebSocketStableUrl
        {
            get { return Preferences.Get(WebSocketStableUrlKey, webSocketStableUrl); }
            set { Preferences.Set(WebSocketStableUrlKey, value); }
        }
        /// <summary>
        /// Same routing as LoginTokenUrl, but the stored value is returned unchanged, with no
        /// suffix.
        /// </summary>
        public string WebSocketUrl
        {
            get
            {
                switch (CurrentVersion)
                {
                    case ApiVersion.Beta:
                        return WebSocketBetaUrl;
                    case ApiVersion.Stable:
                        return WebSocketStableUrl;
                    default:
                        return WebSocketBetaUrl;
                }
            }
            set
            {
                switch (CurrentVersion)
                {
                    case ApiVersion.Beta:
                        WebSocketBetaUrl = value;
                        break;
                    case ApiVersion.Stable:
                        WebSocketStableUrl = value;
                        break;
                    default:
                        WebSocketBetaUrl = value;
                        break;



                }
            }
        }
        /// <summary>
        /// Read-only and never stored in Preferences: the key always comes from the compiled
        /// constant of the selected environment and cannot be overridden at run time.
        /// </summary>
        public string WebSocketKey
        {
            get
            {
                switch (CurrentVersion)
                {
                    case ApiVersion.Beta:
                        return webSocketBetaKey;
                    case ApiVersion.Stable:
                        return webSocketStableKey;
                    default:
                        return webSocketBetaKey;
                }
            }
        }

        public string MainBetaUrl
        {
            get { return (Preferences.Get(MainBetaUrlKey, mainBetaUrl)); }
            set { Preferences.Set(MainBetaUrlKey, value); }
        }
        public string MainStableUrl
        {
            get { return Preferences.Get(MainStableUrlKey, mainStableUrl); }
            set { Preferences.Set(MainStableUrlKey, value); }
        }
        /// <summary>
        /// Routes like the others. Setting it while on Stable changes only MainStableUrl and leaves
        /// the Beta value untouched.
        /// </summary>
        public string MainUrl
        {
            get
            {
                switch (CurrentVersion)
                {
                    case ApiVersion.Beta:
                        return MainBetaUrl;
                    case ApiVersion.Stable:
                        return MainStableUrl;
                    default:
                        return MainBetaUrl;
                }
            }
            set
            {
                switch (CurrentVersion)
                {
                    case ApiVersion.Beta:
                        MainBetaUrl = value;
                        break;
                    case ApiVersion.Stable:
                        MainStableUrl = value;
                        break;
                    default:
                        MainBetaUrl = value;
                        break;
                }
            }
        }
        public string DownloadBetaUrl
        {
            get { return Preferences.Get(DownloadBetaUrlKey, downloadBetaUrl); }
            set { Preferences.Set(DownloadBetaUrlKey, value); }
        }
        public string DownloadStableUrl
        {
            get { return Preferences.Get(DownloadStableUrlKey, downloadStableUrl); }
            set { Preferences.Set(DownloadStableUrlKey, value); }
        }
        /// <summary>
        /// Reads and writes follow CurrentVersion at the moment of each call, as MainUrl does.
        /// </summary>
        public string DownloadUrl
        {
            get
            {
                switch (CurrentVersion)
                {
                    case ApiVersion.Beta:
                        return DownloadBetaUrl;
                    case ApiVersion.Stable:
                        return DownloadStableUrl;
                    default:
                        return DownloadBetaUrl;
                }
            }
            set
            {
                switch (CurrentVersion)
                {
                    case ApiVersion.Beta:
                        DownloadBetaUrl = value;
                        break;
                    case ApiVersion.Stable:
                        DownloadStableUrl = value;
                        break;
                    default:
                        DownloadBetaUrl = value;
                        break;


                }
            }
        }


        /// <summary>
        /// Expression-bodied, so each access builds a new dictionary from the current values. Later
        /// settings changes do not reach a dictionary already handed out, and edits to it are not
        /// saved.
        /// </summary>
        public Dictionary<string, string> ServiceHostConfigurationFile => new Dictionary<string, string>
        {
            {"Main",MainUrl},
            {"Download",DownloadUrl},
            {"Ipurl",IpUrl},
        };
    }
}
