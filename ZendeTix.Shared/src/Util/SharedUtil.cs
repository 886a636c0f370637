using System.Linq;
using Xamarin.Forms;
using ZendeTix.Core.Interface;
using ZendeTix.Shared.DB;

namespace ZendeTix.Shared.Util
{
    /// <summary>
    /// Shows a short message through the platform's IToast.
    /// </summary>
    public class ToastHelper
    {
        public static ToastHelper Current { get; } = new ToastHelper();

        public void Send(string message) => DependencyService.Get<IToast>().Send(message);
    }

    public static class SharedUtil
    {
        /// <summary>
        /// The MAC address of the device with this id, as the device list holds it; the id itself
        /// when the device is not in the list.
        /// </summary>
        public static string MACToString(int sourceId) =>
            BaseDB.devList?.FirstOrDefault(d => d.id == sourceId)?.mac ?? sourceId.ToString();
    }
}
