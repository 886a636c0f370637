/*
 * Manages the websocket link to the server and turns incoming binary frames into app messages.
 * ConnectionWS opens the socket for an auto-login account and attaches a receive handler.
 * DataReceived records when each frame arrived, parses it and forwards its payload on
 * MessagingCenter channels, passing device state through BaseDB first. UpdateDeviceState starts
 * two 30-second timers: one reconnects after two minutes of silence, and the other pauses that
 * timer while logged out and ages the online level of every cached device.
 */
using ZendeTix.Core;
using ZendeTix.Core.Interface;
using ZendeTix.Core.Model;
using ZendeTix.Core.Util;
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using ZendeTix.Shared.Model.ws;
using FormsToolkit;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace ZendeTix.Shared.Services
{
    public class wsConnect1
    {
        /// <summary>
        /// Returned by Instance() and used as the sender of the DeviceState message.
        /// </summary>
        public static wsConnect receive;
        /// <summary>
        /// Set on every received frame; the online timer treats a value more than two minutes old
        /// as a dead connection.
        /// </summary>
        public static DateTime ReceivedTime;

        private wsConnect1()
        {

        }

        /// <summary>
        /// Both timers are created once and then reused, so calling UpdateDeviceState again does
        /// not add more timers.
        /// </summary>
        static Timer timerOnline;
        static Timer timerDevState;
        public static async Task UpdateDeviceState()
        {

            await Task.Run(() =>
            {
                ///上线心跳
                if (StringHelper.IsNullOrEmpty(timerOnline))
                {
                    // Every 30 seconds, on the UI thread, forces a reconnect if nothing has
                    // arrived lately and then asks for a connection.
                    timerOnline = new Timer(TimeSpan.FromSeconds(30), () =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // After two minutes without a frame the socket is closed, and the code
                            // waits one second before the reconnect attempt.
                            if (ReceivedTime.AddMinutes(2) < DateTime.Now)
                            {
                                wsConnect.Instance.CloseWS();
                                await Task.Delay(1000);
                            }
                            // Runs on every tick; wsConnect's ConnectionWS is relied on to do
                            // nothing harmful when already connected.
                            await wsConnect.Instance.ConnectionWS(false);

                        });
                    });
                    timerOnline.Start();
                }
                //更新设备状态

                if (StringHelper.IsNullOrEmpty(timerDevState))
                {
                    // Every 30 seconds, on the UI thread, gates the online timer and ages device
                    // online levels.
                    timerDevState = new Timer(TimeSpan.FromSeconds(30), () =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            //判断定时器是否需要继续

                            if (StringHelper.IsNotNullOrEmpty(timerOnline))
                            {
                                // The heartbeat timer runs only while App.LoginStats is true, so
                                // logging out stops reconnect attempts without discarding the
                                // timer.
                                if (App.LoginStats)
                                {
                                    timerOnline.Start();
                                }
                                else
                                {
                                    timerOnline.Stop();
                                }
                            }
                            if (StringHelper.IsNotNullOrEmpty(BaseDB.devList))
                            {
                                DeviceState deviceState = new DeviceState();
                                foreach (reDevsApiModel item in BaseDB.devList)
                                {
                                    if (item.State != null)
                                    {
                                        if (item.State?.Online > 0)
                                        {
                                            // Each tick takes 40 off the online level, floored at
                                            // 0. A device at 120 reads 80, 40 and then 0 over
                                            // three ticks, at which point IsOnline turns false.
                                            // Fresh DevStats frames are what raise it again.
                                            item.State.Online -= 40;

                                            item.State.Online = item.State.Online <= 0 ? Convert.ToByte(0) : item.State.Online;
                                        }
                                        else
                                        {
                                            item.State.Online = 0;
                                        }
                                        if (item.State.Online <= 0)
                                        {
                                            item.State.IsOnline = false;
                                        }
                                        else
                                        {
                                            item.State.IsOnline = true;
                                        }
                                    }
                                }
                                // Sent only when devList has entries, carrying a newly created
                                // DeviceState.
                                Xamarin.Forms.MessagingCenter.Send<wsConnect, DeviceState>(Instance(), "DeviceState", deviceState);
                            }
                        });
                    });
                    timerDevState.Start();
                }
            });
        }

        /// <summary>
        /// Opens the websocket in the background for a stored account. It returns true whether or
        /// not a connection was made or attempted.
        /// </summary>
        public static async Task<bool> ConnectionWS()
        {
            await Task.Run(async () =>
            {
                // The platform socket service is resolved through DependencyService once and kept
                // on App.
                if (StringHelper.IsNullOrEmpty(App._ws))
                {
                    App._ws = DependencyService.Get<IWebSocketService>();
                }
                Login accountInfo = new UserInfo().GetLoginInfo();

                // Requires a stored login with a non-zero id and AutoLogin turned on; otherwise
                // nothing happens.
                if (StringHelper.IsNotNullOrEmpty(accountInfo) && StringHelper.IsNotNullOrEmpty(accountInfo.id) && accountInfo.id.ToString() != "0" && accountInfo.AutoLogin)
                {
                    App._ws.GetWebSocketState();
                    // No connection is attempted while GetWebSocketState reports 2. Otherwise the
                    // handler is attached before Connect, so frames arriving right away are
                    // handled.
                    if (App._ws.GetWebSocketState() != 2)
                    {
                        try
                        {
                            App._ws.OnDataReceived += wsConnect.Instance.DataReceived;
                            // The URL carries the account id as uid and the configured
                            // WebSocketKey as key.
                            string wsUrl = Helpers.Settings.ApiSettings.Current.WebSocketUrl + "?uid=" + accountInfo.id + "&type=1&secret=1&key=" + Helpers.Settings.ApiSettings.Current.WebSocketKey;
                            await App._ws.Connect(wsUrl);
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
            });

            return true;

        }

        /// <summary>
        /// Detaches the receive handler and then closes the socket; it returns false if either step
        /// throws.
        /// </summary>
        public static bool CloseWS()
        {
            try
            {
                App._ws.OnDataReceived -= wsConnect.Instance.DataReceived;
                App._ws.Close();
            }
            catch (Exception ex)
            {
                return false;

            }
            return true;
        }

        public static wsConnect Instance()
        {
            return receive;
        }

        /// <summary>
        /// Handles one binary frame from the socket. It updates ReceivedTime, broadcasts the
        /// command code on "wsReceive", then decodes the payload according to that command.
        /// </summary>
        public void DataReceived(object sender, byte[] buf)
        {
            try
            {
                // Updated before parsing, so even a frame that fails to parse counts as activity
                // for the two-minute check.
                ReceivedTime = DateTime.Now;
                wsMessage bf = new wsMessage();
                bf.FromByte(buf);
                MessagingService.Current.SendMessage<eMsgCmd>("wsReceive", bf.head.cmd);

                switch (bf.head.cmd)
                {
                    case eMsgCmd.wsDevStats:
                        wsMessage_DevStats pDevStats = new wsMessage_DevStats();
                        pDevStats.FromByte(buf);
                        DevStateModel devState = new DevStateModel(pDevStats);
                        devState.IsReceive = true;
                        devState.UpdateStateTime = DateTime.Now;
                        // BaseDB may keep a newer stored state, and the value it returns, not the
                        // raw packet, is broadcast on all three channels below.
                        devState = BaseDB.UpdataDevStats(devState);

                        Xamarin.Forms.MessagingCenter.Send<wsConnect1, DevStateModel>(this, "DevStats", devState);
                        Xamarin.Forms.MessagingCenter.Send<wsConnect1, DevStateModel>(this, "DevStatsControl", devState);
                        Xamarin.Forms.MessagingCenter.Send<wsConnect1, DevStateModel>(this, "PlayCurrentFile", devState);
                        break;


                    case eMsgCmd.wsUploadProgress:
                        wsMessage_UploadProgress uploadProgress = new wsMessage_UploadProgress();
                        uploadProgress.FromByte(buf);
                        UploadProgress uProgress = new UploadProgress(uploadProgress);
                        // Upload progress is forwarded on the channel named "a".
                        Xamarin.Forms.MessagingCenter.Send<wsConnect1, ZendeTix.Shared.Model.ws.UploadProgress>(this, "a", uProgress);
                        break;


                    case eMsgCmd.wsFeedback:
                        wsMessage_Feedback feedback = new wsMessage_Feedback();
                        feedback.FromByte(buf);
                        // Only SetWifi and FileModify feedback are forwarded, each on its own
                        // channel; other feedback codes are dropped.
                        switch (feedback.CMD)
                        {
                            case eFeedback.SetWifi:
                                Xamarin.Forms.MessagingCenter.Send<wsConnect1, wsMessage_Feedback>(this, "SetWIFI", feedback);
                                break;


                            case eFeedback.FileModify:
                                Xamarin.Forms.MessagingCenter.Send<wsConnect1, wsMessage_Feedback>(this, "FileModify", feedback);
                                break;


                        }
                        break;
                    // Heartbeats need no handling beyond the ReceivedTime update above.
                    case eMsgCmd.HeatBeat:
                        break;


                }
            }
            catch (Exception ex)
            {


            }

        }


    }
}
