/*
 * Android IWifi, registered with the Xamarin.Forms DependencyService. Every method gets a
 * WifiManager from the application context. StartScan switches Wi-Fi on and asks for a scan, and
 * GetList turns the scan results into display entries with the connected network first. The
 * AddNetWork overloads decide between a saved configuration and a new one. Both end in the
 * WifiConfiguration overload, which disables the current network and enables the chosen one.
 * GetWifiCipher reads the cipher type from the capabilities string, and CreateWifiConfig builds
 * the matching configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Net.Wifi;
using ZendeTix.Core;
using ZendeTix.Core.Interface;
using ZendeTix.Core.Util;

[assembly: Xamarin.Forms.Dependency(typeof(ZendeTix.Droid.Service.Wifi_Droid))]

namespace ZendeTix.Droid.Service
{
    public class Wifi_Droid : IWifi
    {
        public void StartScan()
        {
            // If Wi-Fi is off it is switched on, then a scan is requested. The results are read
            // later by GetList or delivered as a scan-results broadcast.
            WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
            if (!wifiManager.IsWifiEnabled)
            {
                //开启wifi
                wifiManager.SetWifiEnabled(true);
            }
            wifiManager.StartScan();
        }

        public void PickWiFi()
        {
            try
            {
                Context context = Android.App.Application.Context;
                Intent intent = new Intent();
                // Opens the system settings screen by its package and class name. Any failure,
                // such as a missing activity, is ignored.
                var comp = new Android.Content.ComponentName("com.android.settings", "com.android.settings.TetherSettings");
                intent.SetComponent(comp);
                intent.SetAction(Android.Content.Intent.ActionView);
                // Started from the application context, so it needs a task of its own.
                intent.AddFlags(Android.Content.ActivityFlags.NewTask);
                context.StartActivity(intent);
            }
            catch (Exception ex)
            {
            }
        }

        public string SSID()
        {
            try
            {
                WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
                // The SSID of the current connection with surrounding double quotes removed, or an
                // empty string on any exception.
                return wifiManager.ConnectionInfo.SSID.TrimEnd('\"').TrimStart('\"');
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        public int GetIP()
        {
            try
            {
                WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
                // The current connection's IP address as the int that WifiInfo reports, or 0 on
                // any exception.
                return wifiManager.ConnectionInfo.IpAddress;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        public List<WifiScanResult> GetList()
        {
            // Unlike StartScan, this does not switch Wi-Fi on. It only reads the most recent scan
            // results.
            WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
            var scanResults = wifiManager.ScanResults?.ToList();
            var list = new List<WifiScanResult>();
            if (scanResults != null && scanResults.Count() > 0)
            {
                Dictionary<string, int> dic = new Dictionary<string, int>();
                for (int i = 0; i < scanResults.Count(); i++)
                {
                    ScanResult scanResult = scanResults[i];
                    // Hidden networks with a null or empty SSID are left out.
                    if (scanResult.Ssid != null && scanResult.Ssid != "")
                    {
                        // Only the first result for each SSID and capabilities pair is kept. Later
                        // duplicates are skipped.
                        string str = scanResult.Ssid + " " + scanResult.Capabilities;
                        bool isNew = !dic.ContainsKey(str);
                        if (isNew)
                        {
                            dic.Add(str, i);
                            // An entry gets the connected label and its colour when its SSID
                            // equals the current connection's SSID with quotes removed. Otherwise
                            // State is empty.
                            WifiScanResult resultData = new WifiScanResult()
                            {
                                Capabilities = scanResult.Capabilities,
                                Level = WifiManager.CalculateSignalLevel(scanResult.Level, 100),
                                Ssid = scanResult.Ssid,
                                BSsid = scanResult.Bssid,
                                State = wifiManager.ConnectionInfo.SSID.TrimEnd('\"').TrimStart('\"') == scanResult.Ssid ? "已连接" : "",
                                StateColor = wifiManager.ConnectionInfo.SSID.TrimEnd('\"').TrimStart('\"') == scanResult.Ssid ? "#02c158" : "#2c2c2c",
                            };
                            // Same buckets as the broadcast receiver. For example, level 70 is not
                            // below 41 or 61 but is below 81, so it gets "wifi3".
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
            // The first entry with a non-empty State is the connected network. It is taken out,
            // the rest are sorted strongest first, and then it is put back at index 0. For
            // example, connected level 40 with A at 90 and B at 60 gives [connected, A, B].
            var connectedNetwork = list.FirstOrDefault(w => w.State.IsNotNullOrEmpty());
            list.Remove(connectedNetwork);
            list = list.OrderByDescending(w => w.Level).ToList();
            if (connectedNetwork.IsNotNullOrEmpty())
            {
                list.Insert(0, connectedNetwork);
            }
            return list;
        }

        /// <summary>
        /// Returns 1 when enabling succeeds and 0 when it fails. It returns 2 for a secured network
        /// that has no saved configuration, where the caller must supply a password. It returns -1
        /// when State is neither empty nor the connected label, for example while connecting.
        /// </summary>
        public int AddNetWork(WifiScanResult wifiScanResult)
        {
            WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
            if (!wifiManager.IsWifiEnabled)
            {
                //开启wifi
                wifiManager.SetWifiEnabled(true);
            }
            if (wifiScanResult.State.IsNullOrEmpty() || wifiScanResult.State == "已连接")
            {
                var capabilities = wifiScanResult.Capabilities;
                var netWork = FindSavedNetwork(wifiScanResult.Ssid);
                // Only capabilities without WEP, WPA or WPS count as open, for example "[ESS]".
                // Empty capabilities give INVALID and take the secured branch.
                if (GetWifiCipher(capabilities) == WifiCipherType.WIFICIPHER_NOPASS)
                {
                    if (netWork == null)
                    {
                        WifiConfiguration config = CreateWifiConfig(wifiScanResult.Ssid, null, WifiCipherType.WIFICIPHER_NOPASS);
                        var isadd = AddNetWork(config);
                        if (!isadd)
                        {
                            return 0;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        var isadd = AddNetWork(netWork);
                        if (!isadd)
                        {
                            return 0;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                }
                else
                {
                    if (netWork != null)
                    {
                        var isadd = AddNetWork(netWork);
                        if (!isadd)
                        {
                            return 0;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        return 2;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Unlike the one-argument overload, this does not switch Wi-Fi on. A saved configuration
        /// for the SSID takes precedence, so the password is used only when none is found. Return
        /// codes are the same, apart from 2.
        /// </summary>
        public int AddNetWork(WifiScanResult wifiScanResult, string password)
        {
            if (wifiScanResult.State.IsNullOrEmpty() || wifiScanResult.State == "已连接")
            {
                var netWork = FindSavedNetwork(wifiScanResult.Ssid);
                if (netWork == null)
                {
                    WifiConfiguration config = CreateWifiConfig(wifiScanResult.Ssid, password, GetWifiCipher(wifiScanResult.Capabilities));
                    var isadd = AddNetWork(config);
                    if (!isadd)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    var isadd = AddNetWork(netWork);
                    if (!isadd)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        ///添加一个指定SSID的网络是否已经添加过了
        /// </summary>
        /// <param name="ssid"></param>
        /// <returns></returns>
        public WifiConfiguration FindSavedNetwork(string ssid)
        {
            WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
            // A null ConfiguredNetworks is treated as empty. The first saved network whose
            // quote-trimmed SSID equals ssid is returned, and null if there is none.
            IList<WifiConfiguration> existingNetworks = wifiManager.ConfiguredNetworks?.ToList() ?? new List<WifiConfiguration>();
            foreach (WifiConfiguration existingConfig in existingNetworks)
            {
                if (existingConfig.Ssid.TrimEnd('\"').TrimStart('\"') == ssid)
                {
                    return existingConfig;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns whether the network was enabled. It is false when AddNetwork rejects a new
        /// configuration.
        /// </summary>
        public bool AddNetWork(WifiConfiguration config)
        {
            bool hasAdd = false;
            WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
            WifiInfo wifiInfo = wifiManager.ConnectionInfo;
            if (wifiInfo != null)
            {
                wifiManager.DisableNetwork(wifiInfo.NetworkId);///先禁用先前已经连接过的网络。
            }
            // A NetworkId of 0 or more is already saved. Configurations built by CreateWifiConfig
            // take the AddNetwork branch.
            if (config.NetworkId >= 0)///网络存在，但未连接成功
            {
                // The second argument of EnableNetwork asks to disable the other networks. The
                // result of UpdateNetwork is not used.
                hasAdd = wifiManager.EnableNetwork(config.NetworkId, true);
                wifiManager.UpdateNetwork(config);
            }
            else
            {
                // AddNetwork returns a negative id on failure, which leaves the result false. On
                // success the configuration is saved and the new id enabled.
                int addId = wifiManager.AddNetwork(config);
                hasAdd = false;
                if (addId >= 0)
                {
                    wifiManager.SaveConfiguration();
                    return wifiManager.EnableNetwork(addId, true);
                }
            }
            return hasAdd;
        }
        /// <summary>
        /// /创建一个配置信息类，其中包含了将要连接的网络的SSID以及相关配置。
        /// </summary>
        /// <param name="SSID"></param>
        /// <param name="password"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static WifiConfiguration CreateWifiConfig(string SSID, string password, WifiCipherType type)
        {
            // The collections are cleared, then filled for the given type. The SSID and keys are
            // wrapped in double quotes, so SSID Office is stored as "\"Office\"". An INVALID type
            // sets only the SSID.
            WifiConfiguration config = new WifiConfiguration();
            config.AllowedAuthAlgorithms.Clear();
            config.AllowedGroupCiphers.Clear();
            config.AllowedKeyManagement.Clear();
            config.AllowedPairwiseCiphers.Clear();
            config.AllowedProtocols.Clear();
            config.Ssid = "\"" + SSID + "\"";
            if (type == WifiCipherType.WIFICIPHER_NOPASS)
            {
                config.AllowedKeyManagement.Set((int)KeyManagementType.None);
            }
            else if (type == WifiCipherType.WIFICIPHER_WEP)
            {
                // The WEP key goes in slot 0, which is also the transmit key index.
                config.WepKeys[0] = "\"" + password + "\"";
                config.HiddenSSID = true;
                config.AllowedAuthAlgorithms.Set((int)AuthAlgorithmType.Open);
                config.AllowedGroupCiphers.Set((int)GroupCipherType.Ccmp);
                config.AllowedGroupCiphers.Set((int)GroupCipherType.Tkip);
                config.AllowedGroupCiphers.Set((int)GroupCipherType.Wep40);
                config.AllowedGroupCiphers.Set((int)GroupCipherType.Wep104);
                config.AllowedKeyManagement.Set((int)KeyManagementType.None);
                config.WepTxKeyIndex = 0;
            }
            else if (type == WifiCipherType.WIFICIPHER_WPA)
            {
                // The password is stored quoted as the pre-shared key.
                config.PreSharedKey = "\"" + password + "\"";
                config.HiddenSSID = true;
                config.AllowedAuthAlgorithms.Set((int)AuthAlgorithmType.Open);
                config.AllowedGroupCiphers.Set((int)GroupCipherType.Tkip);
                config.AllowedGroupCiphers.Set((int)GroupCipherType.Ccmp);
                config.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
                config.AllowedPairwiseCiphers.Set((int)PairwiseCipherType.Ccmp);
                config.AllowedPairwiseCiphers.Set((int)PairwiseCipherType.Tkip);
                config.StatusField = WifiStatus.Enabled;
            }
            return config;
        }
        /// <summary>
        /// 通过扫描结果获取wifi的类型
        /// </summary>
        /// <param name="capabilities"></param>
        /// <returns></returns>
        public WifiCipherType GetWifiCipher(string capabilities)
        {
            // The checks run in order, so WEP wins over WPA. For example, "[WPA2-PSK-CCMP][ESS]"
            // contains "WPA" and gives WPA, "[ESS]" gives NOPASS, and null or empty gives INVALID.
            if (capabilities.IsNullOrEmpty())
            {
                return WifiCipherType.WIFICIPHER_INVALID;
            }
            else if (capabilities.Contains("WEP"))
            {
                return WifiCipherType.WIFICIPHER_WEP;
            }
            else if (capabilities.Contains("WPA") || capabilities.Contains("WPA2") || capabilities.Contains("WPS"))
            {
                return WifiCipherType.WIFICIPHER_WPA;
            }
            return WifiCipherType.WIFICIPHER_NOPASS;
        }

        /// <summary>
        /// The cipher types returned by GetWifiCipher and used by CreateWifiConfig.
        /// </summary>
        public enum WifiCipherType
        {
            WIFICIPHER_WEP = 0,
            WIFICIPHER_WPA = 1,
            WIFICIPHER_NOPASS = 2,
            WIFICIPHER_INVALID = 3
        }
    }
}
