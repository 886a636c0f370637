/*
 * Holds app-wide static state on the partial App class: a WebSocket service, a list of ids, a
 * device-id-to-time map, login and new-version flags, and the XAML load for App.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace ZendeTix.Shared
{
    public partial class App : Application
    {
        /// <summary>
        /// Resolved through DependencyService once, when App's static fields initialize; the email
        /// binding flow calls Close on it.
        /// </summary>
        public static ZendeTix.Core.Interface.IWebSocketService _ws = DependencyService.Get<ZendeTix.Core.Interface.IWebSocketService>();

        public static List<int> FileModifyWSList { get; set; } = new List<int>();

        /// <summary>
        /// Devices whose Wi-Fi feedback is still awaited, by device id.
        /// </summary>
        public static Dictionary<int, DateTime> TimeOutDictionary { get; set; } = new Dictionary<int, DateTime>();

        //登录状态
        public static Boolean LoginStats = false;

        public static Boolean HasNewVersion = false;

        void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::ZendeTix.Shared.App));
        }
    }
}
