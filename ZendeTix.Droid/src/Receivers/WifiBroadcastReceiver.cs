/*
 * Turns Wi-Fi broadcasts into app messages. Wi-Fi state and connection changes post "RefreshWifi",
 * with either null or a WifiScanResult for the current network. New scan results post
 * "RefreshWifiList" with one entry per SSID and capability pair, each given a 0–99 level and an
 * image name. The scan-list building matches Wi-Fi_Droid.GetList, except that no entry here is
 * marked as connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Net.Wifi;
using ZendeTix.Core;
using ZendeTix.Core.Util;
using FormsToolkit;

namespace ZendeTix.Droid.Receivers
{
    public class WifiBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            WifiManager wifiManager = (WifiManager)context.GetSystemService(Context.WifiService);
            if (intent.Action == WifiManager.WifiStateChangedAction)
            {
                // A missing extra reads as 0. Only state value 1 posts a refresh, and every other
                // value is ignored.
                int wifistate = intent.GetIntExtra(WifiManager.ExtraWifiState, 0);
                switch (wifistate)
                {
                    case 1:
                        // A null payload tells subscribers to refresh without passing a network.
                        MessagingService.Current.SendMessage<WifiScanResult>("RefreshWifi", null);
                        break;
                }
            }
            else if (intent.Action == WifiManager.NetworkStateChangedAction)
            {
                // Only the Disconnected, Connected and Connecting detailed states send a message,
                // and all other states are ignored.
                var networkInfo = intent.GetParcelableExtra(WifiManager.ExtraNetworkInfo) as Android.Net.NetworkInfo;
                if (networkInfo.GetDetailedState() == Android.Net.NetworkInfo.DetailedState.Disconnected)
                {
                    MessagingService.Current.SendMessage<WifiScanResult>("RefreshWifi", null);
                }
                else if (networkInfo.GetDetailedState() == Android.Net.NetworkInfo.DetailedState.Connected)
                {
                    // The network details come from the WifiManager's current connection, not from
                    // the broadcast. The SSID has its surrounding double quotes trimmed so it
                    // matches the plain SSIDs in scan results.
                    var wifiScanResult = new WifiScanResult()
                    {
                        Ssid = wifiManager.ConnectionInfo.SSID.TrimEnd('\"').TrimStart('\"'),
                        BSsid = wifiManager.ConnectionInfo.BSSID,
                        State = "已连接",
                        StateColor = "#02c158"
                    };
                    MessagingService.Current.SendMessage("RefreshWifi", wifiScanResult);
                }
                else if (networkInfo.GetDetailedState() == Android.Net.NetworkInfo.DetailedState.Connecting)
                {
                    // Same as the connected case, but with the connecting label.
                    var wifiScanResult1 = new WifiScanResult()
                    {
                        Ssid = wifiManager.ConnectionInfo.SSID.TrimEnd('\"').TrimStart('\"'),
                        BSsid = wifiManager.ConnectionInfo.BSSID,
                        State = "正在连接",
                        StateColor = "#02c158"
                    };
                    MessagingService.Current.SendMessage("RefreshWifi", wifiScanResult1);
                }
            }
            else if (intent.Action == WifiManager.ScanResultsAvailableAction)//wifi热点变动
            {
                // No results or a null list still posts an empty list, so listeners always get a
                // reply.
                var scanResults = wifiManager.ScanResults?.ToList();
                var list = new List<WifiScanResult>();
                if (scanResults != null && scanResults.Count() > 0)
                {
                    // The key is SSID plus capabilities, and only the first result for each key is
                    // kept. For example, two access points named "Office" that both report
                    // "[WPA2-PSK-CCMP][ESS]" become one entry, with the first one's BSSID.
                    Dictionary<string, int> dic = new Dictionary<string, int>();
                    for (int i = 0; i < scanResults.Count(); i++)
                    {
                        ScanResult scanResult = scanResults[i];
                        // Results with a null or empty SSID are skipped.
                        if (scanResult.Ssid.IsNotNullOrEmpty())
                        {
                            string str = scanResult.Ssid + " " + scanResult.Capabilities;
                            bool isNew = !dic.ContainsKey(str);
                            if (isNew)
                            {
                                dic.Add(str, i);
                                WifiScanResult resultData = new WifiScanResult()
                                {
                                    Capabilities = scanResult.Capabilities,
                                    Level = WifiManager.CalculateSignalLevel(scanResult.Level, 100),
                                    Ssid = scanResult.Ssid,
                                    BSsid = scanResult.Bssid,
                                    State = "",
                                    StateColor = "#2c2c2c",
                                };
                                // The level is bucketed into four images. For example, level 55
                                // fails the < 41 test but passes < 61, so it gets "wifi2". Level
                                // 81 or more gets "wifi4".
                                if (resultData.Level < 41)
                                {
                                    resultData.LevelImage = "wifi1";
                                }
                                else if (resultData.Level < 61)
                                {
                                    resultData.LevelImage = "wifi2";
                                }
                                else if (resultData.Level < 81)
                                {
                                    resultData.LevelImage = "wifi3";
                                }
                                else
                                {
                                    resultData.LevelImage = "wifi4";
                                }
                                list.Add(resultData);
                            }
                        }
                    }
                }
                MessagingService.Current.SendMessage("RefreshWifiList", list);
            }
        }
    }
}
