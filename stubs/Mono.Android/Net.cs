// Stand-in for Mono.Android's Android.Net and Android.Net.Wifi (Android cannot run here): only the
// members this app calls. The Wi-Fi radio is plain state the launcher or a test sets:
// WifiManager.Instance.NetworksInRange is what a scan finds, ConnectionInfo what is joined.
// StartScan, SetWifiEnabled, AddNetwork, EnableNetwork, DisableNetwork act on that state and send
// the broadcasts Android sends (network ids start at 0).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public string Scheme { get { var i = text.IndexOf(':'); return i > 0 ? text.Substring(0, i) : null; } }
        public override string ToString() => text;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        readonly DetailedState state;
        public NetworkInfo(DetailedState state) { this.state = state; }
        public DetailedState GetDetailedState() => state;

        public enum DetailedState { Idle, Scanning, Connecting, Authenticating, ObtainingIpaddr, Connected, Suspended, Disconnecting, Disconnected, Failed }
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        public const string WifiStateChangedAction = "android.net.wifi.WIFI_STATE_CHANGED";
        public const string ExtraWifiState = "wifi_state";
        public const string NetworkStateChangedAction = "android.net.wifi.STATE_CHANGE";
        public const string ExtraNetworkInfo = "networkInfo";
        public const string ScanResultsAvailableAction = "android.net.wifi.SCAN_RESULTS";

        const int WifiStateDisabled = 1, WifiStateEnabled = 3;

        /// <summary>The device's Wi-Fi (what GetSystemService("wifi") gives). A test may replace it.</summary>
        public static WifiManager Instance { get; set; } = new WifiManager();

        /// <summary>Host state: the access points the radio can see.</summary>
        public List<ScanResult> NetworksInRange { get; } = new List<ScanResult>();

        /// <summary>Host state: the address the phone gets when it joins a network (Android byte order; default 127.0.0.1).</summary>
        public int IpAddressOnConnect { get; set; } = 0x0100007F;

        readonly List<WifiConfiguration> configured = new List<WifiConfiguration>();
        int nextNetworkId;
        WifiInfo connection = WifiInfo.NotConnected;

        public bool IsWifiEnabled { get; private set; } = true;

        /// <summary>The joined network; a host may set it directly (SSID in quotes, as Android gives it).</summary>
        public WifiInfo ConnectionInfo
        {
            get { return connection; }
            set { connection = value ?? WifiInfo.NotConnected; }
        }

        public IList<ScanResult> ScanResults => IsWifiEnabled ? NetworksInRange.ToList() : new List<ScanResult>();
        public IList<WifiConfiguration> ConfiguredNetworks => configured.ToList();

        public bool SetWifiEnabled(bool enabled)
        {
            if (IsWifiEnabled == enabled)
                return true;
            if (!enabled)
                Disconnect();
            IsWifiEnabled = enabled;
            Broadcast(new Intent(WifiStateChangedAction).PutExtra(ExtraWifiState, enabled ? WifiStateEnabled : WifiStateDisabled));
            return true;
        }

        /// <summary>The scan finds NetworksInRange; the result is announced by broadcast.</summary>
        public bool StartScan()
        {
            if (!IsWifiEnabled)
                return false;
            Broadcast(new Intent(ScanResultsAvailableAction));
            return true;
        }

        public int AddNetwork(WifiConfiguration config)
        {
            var saved = config.Copy();
            saved.NetworkId = nextNetworkId++;
            configured.Add(saved);
            return saved.NetworkId;
        }

        public int UpdateNetwork(WifiConfiguration config)
        {
            var i = configured.FindIndex(c => c.NetworkId == config.NetworkId);
            if (i < 0)
                return -1;
            configured[i] = config.Copy();
            return config.NetworkId;
        }

        public bool SaveConfiguration() => true;

        public bool DisableNetwork(int netId)
        {
            if (connection.NetworkId == netId && netId >= 0)
                Disconnect();
            return configured.Any(c => c.NetworkId == netId);
        }

        /// <summary>Enabling a saved network joins it when it is in range (the password is not checked).</summary>
        public bool EnableNetwork(int netId, bool attemptConnect)
        {
            var config = configured.FirstOrDefault(c => c.NetworkId == netId);
            if (config == null)
                return false;
            var ssid = config.Ssid?.Trim('"');
            var ap = NetworksInRange.FirstOrDefault(s => s.Ssid == ssid);
            if (attemptConnect && IsWifiEnabled && ap != null && connection.NetworkId != netId)
            {
                connection = new WifiInfo { SSID = "\"" + ssid + "\"", BSSID = ap.Bssid, IpAddress = IpAddressOnConnect, NetworkId = netId };
                Broadcast(new Intent(NetworkStateChangedAction).PutExtra(ExtraNetworkInfo, new NetworkInfo(NetworkInfo.DetailedState.Connected)));
            }
            return true;
        }

        void Disconnect()
        {
            if (connection == WifiInfo.NotConnected)
                return;
            connection = WifiInfo.NotConnected;
            Broadcast(new Intent(NetworkStateChangedAction).PutExtra(ExtraNetworkInfo, new NetworkInfo(NetworkInfo.DetailedState.Disconnected)));
        }

        static void Broadcast(Intent intent) => Application.Context.SendBroadcast(intent);

        /// <summary>Android's mapping of an RSSI (-100..-55 dBm) onto 0..numLevels-1.</summary>
        public static int CalculateSignalLevel(int rssi, int numLevels)
        {
            const int MinRssi = -100, MaxRssi = -55;
            if (rssi <= MinRssi) return 0;
            if (rssi >= MaxRssi) return numLevels - 1;
            return (int)((float)(rssi - MinRssi) * (numLevels - 1) / (MaxRssi - MinRssi));
        }
    }

    public class WifiInfo : Java.Lang.Object
    {
        internal static readonly WifiInfo NotConnected = new WifiInfo { SSID = "<unknown ssid>", BSSID = null, IpAddress = 0, NetworkId = -1 };
        public string SSID { get; set; }
        public string BSSID { get; set; }
        public int IpAddress { get; set; }
        public int NetworkId { get; set; }
    }

    public class ScanResult : Java.Lang.Object
    {
        public string Ssid { get; set; }
        public string Bssid { get; set; }
        public string Capabilities { get; set; }
        /// <summary>Signal strength in dBm, e.g. -60.</summary>
        public int Level { get; set; }
    }

    public class WifiConfiguration : Java.Lang.Object
    {
        public Java.Util.BitSet AllowedAuthAlgorithms { get; private set; } = new Java.Util.BitSet();
        public Java.Util.BitSet AllowedGroupCiphers { get; private set; } = new Java.Util.BitSet();
        public Java.Util.BitSet AllowedKeyManagement { get; private set; } = new Java.Util.BitSet();
        public Java.Util.BitSet AllowedPairwiseCiphers { get; private set; } = new Java.Util.BitSet();
        public Java.Util.BitSet AllowedProtocols { get; private set; } = new Java.Util.BitSet();
        public string Ssid { get; set; }
        public string PreSharedKey { get; set; }
        public string[] WepKeys { get; private set; } = new string[4];
        public bool HiddenSSID { get; set; }
        public int WepTxKeyIndex { get; set; }
        public WifiStatus StatusField { get; set; }
        public int NetworkId { get; set; } = -1;

        internal WifiConfiguration Copy() => (WifiConfiguration)MemberwiseClone();
    }

    public enum KeyManagementType { None = 0, WpaPsk = 1, WpaEap = 2, Ieee8021x = 3 }
    public enum AuthAlgorithmType { Open = 0, Shared = 1, Leap = 2 }
    public enum GroupCipherType { Wep40 = 0, Wep104 = 1, Tkip = 2, Ccmp = 3 }
    public enum PairwiseCipherType { None = 0, Tkip = 1, Ccmp = 2 }
    public enum WifiStatus { Current = 0, Disabled = 1, Enabled = 2 }
}
