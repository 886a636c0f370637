/*
 * Runs background start-up work for the App class. A one-shot POST asks a server whether an update
 * is forced. One timer marks devices offline when their online state has not been refreshed for
 * five minutes, and two timers push locally stored send and receive log rows to a log endpoint one
 * row at a time, keeping their progress in Preferences. OnSleep detaches the connectivity handler
 * behind the registered flag, and StartAppCenter starts App Center, then turns distribution off.
 * The timer methods return once their timers are started; the work itself happens in the timer
 * callbacks.
 */
using ZendeTix.Core;
using ZendeTix.Core.Helper;
using ZendeTix.Core.Service;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Helpers;
using ZendeTix.Shared.Model;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendeTix.Shared
{
    public partial class App : Application
    {
        /// <summary>
        /// Returns true only when the server answers exactly 200 OK and the body deserializes to an
        /// ApiResult whose data converts to true. Any other status, an empty result or a false data
        /// value gives false. Exceptions from PostAsync, such as having no network, are not caught
        /// here and reach the awaiting caller.
        /// </summary>
        private static async Task<bool> CheckForcedUpdate()
        {
            #region Https请求
            string httpsUrl = "https://testapi.example:7010";

            HttpClient client = new HttpClient(new HttpClientHandler() { AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate });
            // The request is sent with no body, so only the reply carries information.
            var response = await client.PostAsync(httpsUrl, null);

            if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var stream = await response.Content.ReadAsStringAsync();
                ApiResult result = JsonHelper.Deserialize<ApiResult>(stream);
                if (StringHelper.IsNotNullOrEmpty(result) && result.data.ObjToBool())
                {
                    return true;
                }
            }
            #endregion
            return false;
        }

        public async Task CheckOnLineDev()
        {
            // Task.Run only builds and starts the timer, so awaiting this method finishes as soon
            // as the timer is started, not when the checking stops.
            await Task.Run(() =>
            {
                Timer timer = new Timer(TimeSpan.FromSeconds(20), () =>
                {
                    if (StringHelper.IsNotNullOrEmpty(Shared.DB.BaseDB.devList))
                    {
                        // Picks devices still flagged online whose last state update is more than
                        // five minutes old. For example, a state updated at 10:00 is picked once
                        // DateTime.Now passes 10:05. Devices with no State are skipped. Because
                        // the check follows the timer's 20-second interval, a stale device can
                        // stay online for up to about 20 seconds past the five-minute mark.
                        List<reDevsApiModel> devList = Shared.DB.BaseDB.devList.Where(d => StringHelper.IsNotNullOrEmpty(d.State) && d.State.IsOnline && d.State.UpdateStateTime.AddMinutes(5) < DateTime.Now).ToList();
                        if (StringHelper.IsNotNullOrEmpty(devList) && devList.Count > 0)
                        {
                            for (int i = 0; i < devList.Count; i++)
                            {
                                reDevsApiModel model = devList[i];
                                // The new state carries only the id, Type 0 and IsReceive false.
                                // It is written to the BaseDB device store first and then passed
                                // to the App's own UpdataDevStats with a null second argument.
                                DevStateModel devModel = new DevStateModel
                                {
                                    id = model.id,
                                    Type = 0,
                                    IsReceive = false
                                };
                                Shared.DB.BaseDB.UpdataDevStats(devModel);
                                UpdataDevStats(devModel, null);
                            }
                        }
                    }
                });
                timer.Start();
            });
        }

        public async Task UploadLogFile()
        {
            await Task.Run(() =>
            {
                // On each tick the callback reads the checkpoint, asks SQLite for log rows from
                // that id, and uploads them one request per row in list order.
                Timer timerSend = new Timer(TimeSpan.FromMinutes(5), async () =>
                {
                    int id = Preferences.Get("lastSendId", 0);
                    List<LogSendModel> logSendList = Helpers.SqliteHelper.Current.QueryLastLogSends(id);
                    if (StringHelper.IsNotNullOrEmpty(logSendList) && logSendList.Count > 0)
                    {
                        foreach (var item in logSendList)
                        {
                            // Each row becomes one labelled line, with operation, user ID, type,
                            // ID, result, log text and time separated by two spaces.
                            StringBuilder log = new StringBuilder();
                            log.Append("操作:");
                            log.Append(item.Type).Append("  ");
                            log.Append("用户ID:");
                            log.Append(item.UserId).Append("  ");
                            log.Append("类型:");
                            log.Append(item.ControlTypeDisplay).Append("  ");
                            log.Append("ID:");
                            log.Append(item.ControlId).Append("  ");
                            log.Append("结果:");
                            log.Append(item.IsSucceed).Append("  ");
                            log.Append(item.Log).Append("  ");
                            log.Append("时间:");
                            log.Append(item.CreateTimeDisplay);
                            // The text is escaped with Uri.EscapeDataString so spaces, colons and
                            // non-ASCII labels survive in the query string. texttype 1 marks
                            // sent-operation logs, and secret is the current tick count, so it
                            // differs on every request.
                            string httpsUrl = $"https://testapi.example:7011/Api/Log/UploadLogFile?id={UserSession.id}&type={1}&texttype={1}&text={Uri.EscapeDataString(log.ToString())}&secret={DateTime.Now.Ticks}&key={"YOUR_LOG_API_KEY"}";
                            HttpClient client = new HttpClient(new HttpClientHandler() { AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate });
                            var response = await client.PostAsync(httpsUrl, null);

                            if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                var stream = await response.Content.ReadAsStringAsync();
                                ApiResult result = JsonHelper.Deserialize<ApiResult>(stream);
                                if (StringHelper.IsNotNullOrEmpty(result) && result.data.ObjToBool())
                                {
                                    // The stored id only moves forward after the server confirms
                                    // an item, so a failed upload leaves the id unchanged and the
                                    // next tick starts from there again. Items after a failure in
                                    // the same batch wait, since a failure ends the batch.
                                    Preferences.Set("lastSendId", item.Id);
                                    log.Clear();
                                    continue;
                                }
                            }
                            // Reached when the status is not 200 or the server does not confirm
                            // the row; the batch stops here and the checkpoint stays at the last
                            // confirmed row.
                            log.Clear();
                            break;
                        }
                    }
                });
                timerSend.Start();

                // Works like the send timer but reads received-log rows and keeps its own
                // lastReceivedId checkpoint. It leaves out the result field and tags uploads with
                // texttype 2, so the two log streams advance independently.
                Timer timerReceive = new Timer(TimeSpan.FromMinutes(5), async () =>
                {
                    int id = Preferences.Get("lastReceivedId", 0);
                    List<LogReceivedModel> logReceivedList = Helpers.SqliteHelper.Current.QueryLastLogReceiveds(id);
                    if (StringHelper.IsNotNullOrEmpty(logReceivedList) && logReceivedList.Count > 0)
                    {
                        foreach (var item in logReceivedList)
                        {
                            StringBuilder log = new StringBuilder();
                            log.Append("操作:");
                            log.Append(item.Type).Append("  ");
                            log.Append("用户ID:");
                            log.Append(item.UserId).Append("  ");
                            log.Append("类型:");
                            log.Append(item.ControlTypeDisplay).Append("  ");
                            log.Append("ID:");
                            log.Append(item.ControlId).Append("  ");
                            log.Append(item.Log).Append("  ");
                            log.Append("时间:");
                            log.Append(item.CreateTimeDisplay);
                            string httpsUrl = $"https://testapi.example:7011/Api/Log/UploadLogFile?id={UserSession.id}&type={1}&texttype={2}&text={Uri.EscapeDataString(log.ToString())}&secret={DateTime.Now.Ticks}&key={"YOUR_LOG_API_KEY"}";
                            HttpClient client = new HttpClient(new HttpClientHandler() { AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate });
                            var response = await client.PostAsync(httpsUrl, null);

                            if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                var stream = await response.Content.ReadAsStringAsync();
                                ApiResult result = JsonHelper.Deserialize<ApiResult>(stream);
                                if (StringHelper.IsNotNullOrEmpty(result) && result.data.ObjToBool())
                                {
                                    Preferences.Set("lastReceivedId", item.Id);
                                    log.Clear();
                                    continue;
                                }
                            }
                            log.Clear();
                            break;
                        }
                    }
                });
                timerReceive.Start();
            });
        }

        protected override void OnSleep()
        {
            // The registered flag makes a second OnSleep a no-op. The connectivity handler is
            // removed only once per registration and can be attached again after the flag is set
            // back to true.
            if (!registered)
            {
                return;
            }
            registered = false;
            Connectivity.ConnectivityChanged -= HandleConnectivityChanged;
        }

        private void StartAppCenter()
        {
            // One secret string covers both platforms, each entry written as platform=secret and
            // ended by a semicolon. Analytics, Crashes and Distribute are started together.
            AppCenter.Start("ios={ios-app-secret};" +
                  "android={android-app-secret};",
                  typeof(Analytics), typeof(Crashes), typeof(Distribute));
            // Distribute is disabled right after start, and Wait blocks the caller until that
            // setting has been applied, so App Center's in-app update service stays off.
            Distribute.SetEnabledAsync(false).Wait();
        }
    }
}
