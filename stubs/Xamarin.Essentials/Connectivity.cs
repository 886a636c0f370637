// Stand-in for Xamarin.Essentials Connectivity (the served package throws off-device): the network
// state is what the host (launcher or test) sets with SetState, by default Internet over Wi-Fi.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet,
    }

    public enum ConnectionProfile
    {
        Unknown,
        WiFi,
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> profiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = profiles;
        }

        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public static IEnumerable<ConnectionProfile> ConnectionProfiles { get; private set; } = new[] { ConnectionProfile.WiFi };

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// For the host: sets the network state (profiles default to Wi-Fi when there is access,
        /// none otherwise) and raises ConnectivityChanged if anything changed.
        /// </summary>
        public static void SetState(NetworkAccess access, params ConnectionProfile[] profiles)
        {
            if (profiles == null || profiles.Length == 0)
                profiles = access == NetworkAccess.None ? new ConnectionProfile[0] : new[] { ConnectionProfile.WiFi };
            bool changed = access != NetworkAccess || !profiles.SequenceEqual(ConnectionProfiles);
            NetworkAccess = access;
            ConnectionProfiles = profiles;
            if (changed)
                ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access, profiles));
        }
    }
}
