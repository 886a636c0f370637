/*
 * Opens the application's websocket for a logged-in user and turns each received binary frame into
 * application events, through one shared instance. ConnectionWS obtains the socket service into
 * App._ws, subscribes DataReceived and connects with a URI built from settings and the login id.
 * CloseWS detaches the handler and closes the socket, relying on App._ws already being set.
 * DataReceived reads the frame header and decodes the same buffer again as the matching message
 * type. It stores device status through BaseDB and publishes results to MessagingCenter or
 * FormsToolkit subscribers. When the configured version is Beta, handled frames are also logged to
 * SQLite.
 */
using ZendeTix.Shared.Helpers.Settings;
using ZendeTix.Shared.Model;
using ZendeTix.Core.Interface;
using ZendeTix.Core.Model;
using ZendeTix.Core.Util;
using System;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace ZendeTix.Shared.Services
{
    /// <summary>
    /// websocket连接与接收
    /// </summary>
    public class wsConnect
    {
        /// <summary>
        /// Created lazily by Instance on first access. Because the constructor is private, every
        /// caller shares this one object as the DataReceived handler target.
        /// </summary>
        private static wsConnect connect;
        /// <summary>
        /// 获取本类的实例
        /// </summary>
        public static wsConnect Instance
        {
            get
            {
                return connect ?? (connect = new wsConnect());
            }
        }

        /// <summary>
        /// Static and process-wide. DataReceived sets it on every frame, whatever the command,
        /// before any parsing starts.
        /// </summary>
        public static DateTime ReceivedTime;

        /// <summary>
        /// 构造函数私有化，保证本类不会被继承
        /// </summary>
        private wsConnect()
        {
        }

        /// <summary>
        /// 连接ws
        /// </summary>
        /// <param name="Connect">指定是否重连或强制连接，如果为true不在判断websocket是否已经连接</param>
        /// <returns></returns>
        public async Task<bool> ConnectionWS ( bool Connect = false )
        {
            // The connect sequence runs on a thread-pool thread and is awaited, so the returned
            // task completes only after the connect attempt has finished or thrown.
            await Task.Run(async () =>
            {
                // App._ws is taken from DependencyService only when StringHelper reports it empty,
                // so an existing socket service is reused across calls.
                if ( StringHelper.IsNullOrEmpty(App._ws) ) {
                    App._ws = DependencyService.Get<IWebSocketService>();
                }

                Login login = new UserInfo().GetLoginInfo();
                // A connection is attempted only when saved login info exists, its id is present
                // and not "0", and AutoLogin is set. Otherwise nothing happens and the method
                // still returns true.
                if ( StringHelper.IsNotNullOrEmpty(login) && StringHelper.IsNotNullOrEmpty(login.id) && login.id.ToString() != "0" && login.AutoLogin ) {
                    int WSState = App._ws.GetWebSocketState();
                    // Without the Connect flag, a socket whose GetWebSocketState value is 1 is
                    // left untouched. Any other state, or Connect set to true, leads to a new
                    // subscribe and Connect call.
                    if ( Connect || WSState != 1 ) {
                        try {
                            // Removed before it is added, so repeated connects keep one
                            // subscription and each frame reaches DataReceived once.
                            App._ws.OnDataReceived -= DataReceived;
                            App._ws.OnDataReceived += DataReceived;
                            // Example: with login.id 42 the query starts with uid=42, followed by
                            // the fixed type and secret values and the key from ApiSettings.
                            string uri = $"{ApiSettings.Current.WebSocketUrl}?uid={login.id}&type=1&secret=1&key={ApiSettings.Current.WebSocketKey}";
                            await App._ws.Connect(uri);
                        } catch ( Exception ) {
                        }
                    }
                }
            });
            // The method returns true on every path, including when no connection was attempted or
            // when Connect threw and the exception was swallowed above.
            return true;
        }

        /// <summary>
        /// 关闭ws连接
        /// </summary>
        /// <returns></returns>
        public bool CloseWS ()
        {
            try {
                // The handler is detached before Close, so this object stops receiving frames from
                // the service. If App._ws is null or Close throws, the catch returns false.
                App._ws.OnDataReceived -= DataReceived;
                App._ws.Close();
            } catch ( Exception ) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 数据接收
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="buf"></param>
        public void DataReceived ( object sender, byte[] buf )
        {
            try {
                ReceivedTime=DateTime.Now;//接收到数据时间
                wsMessage wsBase = new wsMessage();
                // A plain wsMessage is decoded only to read head.cmd. Each case then decodes the
                // same buffer again as its specific message type.
                wsBase.FromByte(buf);
                switch ( wsBase.head.cmd ) {
                    case eMsgCmd.wsDevStats: //状态更新
                        wsMessage_DevStats wsDevStats = new wsMessage_DevStats();
                        wsDevStats.FromByte(buf);

                        DevStateModel message = new DevStateModel(wsDevStats);
                        message.IsReceive=true;
                        message.UpdateStateTime=DateTime.Now;
                        // UpdataDevStats receives the model already stamped with IsReceive and the
                        // current time. The object it returns, not the locally built one, is what
                        // both publishers below broadcast.
                        message=DB.BaseDB.UpdataDevStats(message);//更新数据库

                        //通知单个推送列表进行状态更新
                        FormsToolkit.MessagingService.Current.SendMessage<DevStateModel>("DevStats", message);
                        MessagingCenter.Send<wsConnect, DevStateModel>(this, "PlayCurrentFile", message);

                        // Logging has its own try, so a failure here skips only the log entry, for
                        // example int.Parse throwing on a non-numeric UserSession.id. The status
                        // has already been stored and published by then. The insert is posted to
                        // the main thread.
                        try {
                            if ( ApiSettings.Current.CurrentVersion == ApiVersion.Beta ) {//高级版本
                                LogReceivedModel logModel = new LogReceivedModel();
                                logModel.UserId=int.Parse(UserSession.id);
                                logModel.Type="设备状态";
                                logModel.Log="开机："+message.Open+",白天/黑夜："+(message.Brightness==(int)eBrightness.Dark?"黑夜":"白天")+",设备空间："+(message.MemoryFull==0?"足":"不足")+",操作次序："+message.Index+",返回控制索引："+message.ControlIndex;
                                logModel.ControlId=message.id.ToString();
                                logModel.ControlType=message.Type;
                                logModel.CreateTime=DateTime.Now;
                                Device.BeginInvokeOnMainThread(() => {
                                    Helpers.SqliteHelper.Current.InsertLogReceived(logModel);
                                });
                            }
                        } catch ( Exception ) {
                        }
                        break;
                    case eMsgCmd.wsUploadProgress://上传进度
                        wsMessage_UploadProgress wsUploadProgress = new wsMessage_UploadProgress();
                        wsUploadProgress.FromByte(buf);
                        Model.ws.UploadProgress UploadModel = new Model.ws.UploadProgress(wsUploadProgress);

                        MessagingCenter.Send<wsConnect, Model.ws.UploadProgress>(this, "a", UploadModel);

                        try {
                            if ( ApiSettings.Current.CurrentVersion == ApiVersion.Beta ) {//高级版本
                                LogReceivedModel logModel = new LogReceivedModel();
                                logModel.UserId=int.Parse(UserSession.id);
                                logModel.Type="文件处理进度";
                                logModel.Log="文件ID："+UploadModel.FileID+",进度："+UploadModel.Percentage+"%,进度类别："+UploadModel.PercentageType;
                                logModel.ControlId="";
                                logModel.ControlType=-1;
                                logModel.CreateTime=DateTime.Now;
                                Device.BeginInvokeOnMainThread(() => {
                                    Helpers.SqliteHelper.Current.InsertLogReceived(logModel);
                                });
                            }
                        } catch ( Exception ) {
                        }
                        break;
                    case eMsgCmd.wsFeedback://反馈
                        wsMessage_Feedback wsFeedback = new wsMessage_Feedback();
                        wsFeedback.FromByte(buf);
                        // Only SetWifi and FileModify feedback is published, under "SetWIFI" and
                        // "FileModify". Any other feedback command is decoded and dropped. In the
                        // log, Stats 1 is recorded as success and any other value as failure.
                        switch ( wsFeedback.CMD ) {
                            case eFeedback.SetWifi:
                                MessagingCenter.Send<wsConnect, wsMessage_Feedback>(this, "SetWIFI", wsFeedback);
                                try {
                                    if ( ApiSettings.Current.CurrentVersion == ApiVersion.Beta ) {//高级版本
                                        LogReceivedModel logModel = new LogReceivedModel();
                                        logModel.UserId=int.Parse(UserSession.id);
                                        logModel.Type="下发WIFI反馈";
                                        logModel.Log="反馈结果："+(wsFeedback.Stats==1 ? "成功" : "失败");
                                        logModel.ControlId="";
                                        logModel.ControlType=-1;
                                        logModel.CreateTime=DateTime.Now;
                                        Device.BeginInvokeOnMainThread(() => {
                                            Helpers.SqliteHelper.Current.InsertLogReceived(logModel);
                                        });
                                    }
                                } catch ( Exception ) {
                                }
                                break;
                            case eFeedback.FileModify:
                                MessagingCenter.Send<wsConnect, wsMessage_Feedback>(this, "FileModify", wsFeedback);
                                try {
                                    if ( ApiSettings.Current.CurrentVersion == ApiVersion.Beta ) {//高级版本
                                        LogReceivedModel logModel = new LogReceivedModel();
                                        logModel.UserId=int.Parse(UserSession.id);
                                        logModel.Type="修改文件反馈";
                                        logModel.Log="反馈结果："+(wsFeedback.Stats==1 ? "成功" : "失败");
                                        logModel.ControlId="";
                                        logModel.ControlType=-1;
                                        logModel.CreateTime=DateTime.Now;
                                        Device.BeginInvokeOnMainThread(() => {
                                            Helpers.SqliteHelper.Current.InsertLogReceived(logModel);
                                        });
                                    }
                                } catch ( Exception ) {
                                }
                                break;
                        }
                        break;
                    // Heartbeats and unknown commands have no effect beyond the ReceivedTime
                    // update. A decode exception for any command is swallowed by the outer catch.
                    case eMsgCmd.HeatBeat:
                        break;
                    default:
                        break;
                }
            } catch ( Exception ) {
            }
        }
    }
}
