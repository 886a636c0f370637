/*
 * Wraps the platform IWifi service from DependencyService. RefreshCommand only starts a scan.
 * ExecuteInitCommand must be called afterwards to copy the service's current results into
 * WifiList. AddNetWork forwards a chosen network, with or without a password.
 */
using System;
using System.Windows.Input;
using ZendeTix.Core;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Interface;
using ZendeTix.Core.Util;
using Xamarin.Forms;

namespace ZendeTix.Shared.ViewModel
{
    public class SelectWifiViewModel : ViewModelBase
    {
        public DateTime NextRefreshTime { get; set; }

        public ObservableRangeCollection<WifiScanResult> WifiList { get; } = new ObservableRangeCollection<WifiScanResult>();

        private ICommand refreshCommand;

        public ICommand RefreshCommand
        {
            get
            {
                return refreshCommand ?? (refreshCommand = new Command(() =>
                {
                    try
                    {
                        IsBusy = true;
                        // Set before the scan starts, so it moves 15 minutes ahead even when
                        // StartScan throws; exceptions are swallowed and IsBusy is reset in
                        // finally.
                        NextRefreshTime = DateTime.Now.AddMinutes(15);
                        DependencyService.Get<IWifi>().StartScan();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }));
            }
        }

        public void ExecuteInitCommand()
        {
            // The list is replaced rather than merged with earlier results.
            if (WifiList.Count > 0)
            {
                WifiList.Clear();
            }
            WifiList.AddRange(DependencyService.Get<IWifi>().GetList());
        }

        public int AddNetWork(WifiScanResult wifiScanResult)
        {
            // Null or empty input returns -1 without calling the service; otherwise the service's
            // own return value is passed through.
            if (wifiScanResult.IsNotNullOrEmpty())
            {
                return DependencyService.Get<IWifi>().AddNetWork(wifiScanResult);
            }
            return -1;
        }

        public int AddNetWork(WifiScanResult wifiScanResult, string password)
        {
            if (wifiScanResult.IsNotNullOrEmpty())
            {
                return DependencyService.Get<IWifi>().AddNetWork(wifiScanResult,password);
            }
            return -1;
        }
    }
}
