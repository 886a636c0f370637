/*
 * Builds binary command frames for devices and sends them over the shared App._ws socket,
 * returning whether Send reported success. The device-control helpers turn their request into an
 * eControl value and pass it to Ws_ControlDevice. Ws_ControlDevice fills the header, picks the
 * Para field from the control value, attaches the device's operation index from BaseDB, and calls
 * BaseDB.UpdateDevOverTime after a successful send. File modify, Wi-Fi and merge-position requests
 * build their own message types. Each sender serializes once to measure the frame, writes that
 * length into the header and serializes again. Exceptions become false. When the configured
 * version is Beta, sends other than the merge-position test are logged to SQLite on the main
 * thread.
 */
using ZendeTix.Shared.DB;
using ZendeTix.Shared.Model;
using ZendeTix.Core.Interface;
using ZendeTix.Core.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZendeTix.Shared.Helpers;
using ZendeTix.Shared.Helpers.Settings;

namespace ZendeTix.Shared.Services
{
    /// <summary>
    /// websocket相关操作
    /// </summary>
    public class wsOperation
    {
        /// <summary>
        /// 对设备执行开关机的操作
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="iType"></param>
        /// <param name="ID"></param>
        /// <param name="Open"></param>
        /// <returns></returns>
        public static async Task<bool> Ws_ControlDeviceOpen ( int UserID, int iType, int ID, bool Open )
        {
            try {
                // Convert.ToByte turns eControl.On or eControl.Off into the control byte.
                // Ws_ControlDevice catches its own errors, so this outer catch only covers the
                // conversion.
                byte Value = Convert.ToByte(Open ? eControl.On : eControl.Off);
                return await Ws_ControlDevice(UserID, iType, ID, Value);
            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// 对控制器设为重启
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="Type"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static async Task<bool> Ws_ControlDeviceRestart ( int userId, int controlType, int deviceId )
        {
            try {
                byte Value = Convert.ToByte(eControl.Restart);
                return await Ws_ControlDevice(userId, controlType, deviceId, Value);
            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// 对设备执行播放控制
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="ID"></param>
        /// <param name="Play"></param>
        /// <returns></returns>
        public static async Task<bool> Ws_ControlDevicePlay ( int UserID, int Type, int ID, int Play )
        {
            try {
                // Play is sent unchanged as the control byte, so any value from 0 to 255 passes.
                // Outside that range Convert.ToByte throws and the method returns false without
                // sending.
                byte Value = Convert.ToByte(Play);
                return await Ws_ControlDevice(UserID, Type, ID, Value);
            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// 播放指定文件
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="Type"></param>
        /// <param name="ID"></param>
        /// <param name="FileID"></param>
        /// <returns></returns>
        public static async Task<bool> Ws_ControlDevicePlayFile ( int userId, int controlType, int deviceId, int fileId )
        {
            try {
                byte Value = Convert.ToByte(eControl.PlayFile);
                return await Ws_ControlDevice(userId, controlType, deviceId, Value, 0, fileId);
            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// 调整白天黑夜模式
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="Type"></param>
        /// <param name="ID"></param>
        /// <param name="Brightness"></param>
        /// <returns></returns>
        public static async Task<bool> Ws_ControlDeviceBrightness ( int UserID, int Type, int ID, int Brightness )
        {
            try {
                // Levels 0 to 15 inclusive are accepted; for example, 16 or -1 returns false
                // before any frame is built. The level travels as the Brightness argument, which
                // Ws_ControlDevice copies into Para.
                if ( Brightness<0||Brightness>15 )
                    return false;
                byte Value = Convert.ToByte(eControl.Brightness);
                return await Ws_ControlDevice(UserID, Type, ID, Value, Convert.ToByte(Brightness));
            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// 调整角度
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="Type"></param>
        /// <param name="ID"></param>
        /// <param name="Angle"></param>
        /// <returns></returns>
        public static async Task<bool> Ws_ControlDeviceAngle ( int userId, int controlType, int deviceId, int adjustType )
        {
            try {
                byte Value = Convert.ToByte(eControl.AngleConform);
                // adjustType is passed in the Angle position, so with the AngleConform control
                // value it becomes Para. Brightness and file id are zero.
                return await Ws_ControlDevice(userId, controlType, deviceId, Value, 0, 0, adjustType);
            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// 对设备执行控制
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="Type"></param>
        /// <param name="ID"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public static async Task<bool> Ws_ControlDevice ( int UserID, int Type, int ID, byte Value, byte Brightness = 0, int FileID = 0, int Angle = 0, byte[] Alt = null )
        {
            try {
                // Type must end up in the range 0 to 3. Values above 3 are rejected here, and a
                // negative value makes Convert.ToByte below throw, which the outer catch turns
                // into false.
                if ( Type>3 )
                    return false;
                wsMessage_Control msg = new wsMessage_Control();
                msg.head.cmd = eMsgCmd.wsDevControl;
                msg.head.destid = ID;
                msg.head.sourceid = UserID;
                msg.Type = Convert.ToByte(Type);
                msg.id = ID;
                msg.Value = Value;
                // Para carries the one argument that matches the control value: FileID for
                // PlayFile, Brightness for Brightness and MergePosition, Angle for AngleConform,
                // and 0 otherwise. Example: Ws_ControlDevicePlayFile with fileId 57 gives Para 57.
                if ( msg.Value==(byte)eControl.PlayFile ) {
                    msg.Para = FileID;
                } else if ( msg.Value==(byte)eControl.Brightness ) {
                    msg.Para = Brightness;
                } else if ( msg.Value==(byte)eControl.MergePosition ) {
                    msg.Para = Brightness;
                } else if ( msg.Value==(byte)eControl.AngleConform ) {
                    msg.Para = Angle;
                } else {
                    msg.Para = 0;
                }
                //添加操作索引
                msg.Index = Convert.ToByte(BaseDB.SelectDevIndex(ID));

                // ToByte(true) is called twice: first to learn the frame size, which goes into
                // head.Length, then again so the sent bytes carry that length. A frame longer than
                // 65535 bytes would make the UInt16 conversion throw, and the method would return
                // false.
                msg.head.Length = Convert.ToUInt16(msg.ToByte(true).Length);
                byte[] msgBytes = msg.ToByte(true);
                bool flag = App._ws.Send(msgBytes);
                // BaseDB.UpdateDevOverTime is called for the device only when Send reported
                // success.
                if ( flag ) {
                    ZendeTix.Shared.DB.BaseDB.UpdateDevOverTime(ID);
                }

                // Logging sits in its own try, so a logging failure never changes the returned
                // send result. The entry stores flag in IsSucceed and is inserted through
                // BeginInvokeOnMainThread.
                try {
                    if ( ApiSettings.Current.CurrentVersion == ApiVersion.Beta ) {//高级版本
                        LogSendModel logModel = new LogSendModel();
                        logModel.UserId=UserID;
                        if ( Value==Convert.ToByte((int)eControl.Off) ) {
                            logModel.Type="关机";
                        } else if ( Value==Convert.ToByte((int)eControl.On) ) {
                            logModel.Type="开机";
                        } else if ( Value==(int)eControl.Restart ) {
                            logModel.Type="重启";
                        } else if ( Value==Convert.ToByte((int)eControl.Play) ) {
                            logModel.Type="播放";
                            logModel.Log="文件ID："+FileID;
                        } else if ( Value==Convert.ToByte((int)eControl.Pause) ) {
                            logModel.Type="暂停";
                            logModel.Log="文件ID："+FileID;
                        } else if ( Value==Convert.ToByte((int)eControl.End) ) {
                            logModel.Type="停止";
                            logModel.Log="文件ID："+FileID;
                        } else if ( Value==Convert.ToByte((int)eControl.PlayFile) ) {
                            logModel.Type="播放指定文件";
                            logModel.Log="文件ID："+FileID;
                        } else if ( Value==Convert.ToByte((int)eControl.Brightness) ) {
                            // For a Brightness command the label depends on whether the level
                            // equals eBrightness.Dark or eBrightness.Light. Any other level leaves
                            // Type unset, while Log still records the number.
                            if ( Brightness==(int)eBrightness.Dark ) {
                                logModel.Type="黑夜";
                            } else if ( Brightness==(int)eBrightness.Light ) {
                                logModel.Type="白天";
                            }
                            logModel.Log="亮度："+Brightness;
                        } else if ( Value==Convert.ToByte((int)eControl.AngleConform) ) {
                            logModel.Type="角度调节";
                            logModel.Log="角度："+Angle;
                        }
                        logModel.ControlId=ID.ToString();
                        logModel.ControlType=Type;
                        logModel.CreateTime=DateTime.Now;
                        logModel.IsSucceed=flag;
                        Device.BeginInvokeOnMainThread(() => {
                            Helpers.SqliteHelper.Current.InsertLogSend(logModel);
                        });
                    }
                } catch ( Exception ) {
                }

                return flag;

            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// 控制设备修改文件
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="Type"></param>
        /// <param name="ID"></param>
        /// <param name="FileId"></param>
        /// <param name="Operation"></param>
        /// <returns></returns>
        public static Task<bool> Ws_FileModify ( int UserID, int Operation, int FileId ) => Ws_FileModify(UserID, 0, 0, FileId, Operation);

        /// <summary>
        /// The three-argument overload above forwards here with Type 0 and ID 0. Its frame
        /// therefore has destination 0, and on success 0 is the value added to
        /// App.FileModifyWSList.
        /// </summary>
        public static async Task<bool> Ws_FileModify ( int UserID, int Type, int ID, int FileId, int Operation )
        {
            try {
                if ( Type>3 )
                    return false;
                wsMessage_FileModify msg = new wsMessage_FileModify();
                msg.head.cmd = eMsgCmd.wsFileModify;
                msg.head.destid = ID;
                msg.head.sourceid = UserID;
                msg.Type = Convert.ToByte(Type);
                msg.FileId = FileId;
                // Operation must fit in a byte. Outside 0 to 255 the conversion throws and false
                // is returned without sending.
                msg.Operation = Convert.ToByte(Operation);
                msg.head.Length = Convert.ToUInt16(msg.ToByte(true).Length);
                byte[] msgBytes = msg.ToByte(true);
                bool flag = App._ws.Send(msgBytes);
                // The target's feedback is toasted only for ids listed here (App "FileModify").
                if ( flag ) App.FileModifyWSList.Add(ID);

                try {
                    if ( ApiSettings.Current.CurrentVersion == ApiVersion.Beta ) {//高级版本
                        LogSendModel logModel = new LogSendModel();
                        logModel.UserId=UserID;
                        logModel.Type="文件修改";
                        // Operations 0 and 1 are logged with the add-file text. Any other
                        // operation is logged as a move down when UserSession.Order is 1 and as a
                        // move up otherwise. A colon and the file id follow in every case.
                        if ( Operation==0 ) {
                            logModel.Log="新增文件";
                        } else if ( Operation==1 ) {
                            logModel.Log="新增文件";
                        } else if ( ZendeTix.Shared.Model.UserSession.Order==1 ) {
                            logModel.Log="下移";
                        } else {
                            logModel.Log="上移";
                        }
                        logModel.Log+="："+FileId;
                        logModel.ControlId=ID.ToString();
                        logModel.ControlType=Type;
                        logModel.CreateTime=DateTime.Now;
                        logModel.IsSucceed=flag;
                        Device.BeginInvokeOnMainThread(() => {
                            Helpers.SqliteHelper.Current.InsertLogSend(logModel);
                        });
                    }
                } catch ( Exception ) {
                }

                return flag;

            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// 控制设备配网
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="Type"></param>
        /// <param name="listID"></param>
        /// <param name="Ssid"></param>
        /// <param name="PassWord"></param>
        /// <returns></returns>
        public static async Task<bool> Ws_WIFI ( int UserID, int Type, List<int> listID, string Ssid, string PassWord )
        {
            try {
                if ( Type>3 )
                    return false;
                wsMessage_Wifi msg = new wsMessage_Wifi();
                msg.head.cmd = eMsgCmd.wsWifi;
                // The header names no single destination. The target ids travel in listID,
                // preceded by their count.
                msg.head.destid = 0;
                msg.head.sourceid = UserID;
                // Count is a single byte, so a list of more than 255 ids makes Convert.ToByte
                // throw and the method returns false. A null list also ends in the catch.
                msg.Count = Convert.ToByte(listID.Count);
                msg.listID = listID;
                // Ssid and password are joined with a slash and encoded as UTF-8. For example,
                // Ssid "Home" and password "pw1" give the bytes of "Home/pw1".
                msg.Para = System.Text.Encoding.UTF8.GetBytes($"{Ssid}/{PassWord}");
                msg.head.Length = Convert.ToUInt16(msg.ToByte(true).Length);
                byte[] msgBytes = msg.ToByte(true);
                bool flag = App._ws.Send(msgBytes);
                try {
                    if ( ApiSettings.Current.CurrentVersion == ApiVersion.Beta ) {//高级版本
                        LogSendModel logModel = new LogSendModel();
                        logModel.UserId=UserID;
                        logModel.Type="下发WIFI帐号密码";
                        // The log keeps the Ssid but masks the password with asterisks. ControlId
                        // lists the target ids separated by commas, so [3, 7] becomes "3,7".
                        logModel.Log="WIFI账号："+Ssid+",WIFI密码：******";
                        logModel.ControlId=String.Join(",", listID.ToArray());
                        logModel.ControlType=Type;
                        logModel.CreateTime=DateTime.Now;
                        logModel.IsSucceed=flag;
                        Device.BeginInvokeOnMainThread(() => {
                            Helpers.SqliteHelper.Current.InsertLogSend(logModel);
                        });
                    }
                } catch ( Exception ) {
                }
                return flag;
            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// 测试合并点
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="Type"></param>
        /// <param name="ID"></param>
        /// <param name="Row"></param>
        /// <param name="Column"></param>
        /// <returns></returns>
        public static async Task<bool> Ws_MergePositionTest ( int UserID, int Type, int ID, int Row, int Column )
        {
            try {
                // Row and Column must both be at least 1. The frame uses the wsDevControl command
                // with the MergePosition control value and carries the grid position in its own
                // Row and Column fields.
                if ( Row<1||Column<1 )
                    return false;
                wsMessage_MergePositionTest msg = new wsMessage_MergePositionTest();
                msg.head.cmd = eMsgCmd.wsDevControl;
                msg.head.destid = ID;
                msg.head.sourceid = UserID;
                msg.id = ID;
                msg.Type = Convert.ToByte(Type);
                msg.Value = Convert.ToByte(eControl.MergePosition);
                // Row and Column are sent as 16-bit values, so anything above 32767 makes
                // Convert.ToInt16 throw and the method returns false.
                msg.Row = Convert.ToInt16(Row);
                msg.Column = Convert.ToInt16(Column);
                msg.head.Length = Convert.ToUInt16(msg.ToByte(true).Length);
                byte[] msgBytes = msg.ToByte(true);
                // The Send result is returned directly. Unlike Ws_ControlDevice, this path sets no
                // operation index and writes no log entry.
                return App._ws.Send(msgBytes);
            } catch ( Exception ) {
                return false;
            }
        }
    }

}
