using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace ZendeTix.Core.Interface
{
    /// <summary>
    /// The screen in pixels and dots per inch; WidthRequestInInches/HeightRequestInInches turn
    /// inches into Forms units.
    /// </summary>
    public interface IDisplayService
    {
        int Width { get; }
        int Height { get; }
        double Xdpi { get; }
        double Ydpi { get; }
        double WidthRequestInInches(double inches);
        double HeightRequestInInches(double inches);
    }

    public interface IToast
    {
        void Send(string message);
    }

    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }

    public interface IWifi
    {
        void StartScan();
        List<WifiScanResult> GetList();
        int AddNetWork(WifiScanResult wifiScanResult);
        int AddNetWork(WifiScanResult wifiScanResult, string password);
        string SSID();
        int GetIP();
        void PickWiFi();
    }

    /// <summary>
    /// GetWebSocketState gives 1 while the socket is open.
    /// </summary>
    public interface IWebSocketService
    {
        event EventHandler<byte[]> OnDataReceived;
        Task<bool> Connect(string url);
        int GetWebSocketState();
        bool Send(byte[] message);
        void Close();
    }

    public interface IWXLoginService
    {
        string GetCode();
        void Login();
    }

    public interface IMediaPickerService
    {
        Task<MediaPickerFile> SelectPhotoAsync(bool takePhoto, int maxSize);
    }

    public interface IBarcodeService
    {
    }

    /// <summary>
    /// Sends Wi-Fi credentials to a device over the LAN (SmartLink).
    /// </summary>
    public interface ICooee
    {
        void Send(string ssid, string pwd, int ip, string devId, int index);
    }
}
