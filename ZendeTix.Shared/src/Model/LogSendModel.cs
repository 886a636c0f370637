/*
 * Log row meant for a SQLite table, with an auto-numbered key, the control target and a success
 * flag, plus two read-only display properties that are computed from stored fields and are not
 * stored themselves.
 */
using ZendeTix.Core.Config;
using SQLite;
using System;
using Xamarin.Forms;

namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// 发送日志
    /// </summary>
    public class LogSendModel
    {
        /// <summary>
        /// The sqlite-net attributes make Id the table key and let the database assign it on
        /// insert, so new rows can leave it at 0.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// 用户Id
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// 类型：
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 控制类型 0.设备 1.拼接 2.集群
        /// </summary>
        public int ControlType { get; set; }
        /// <summary>
        /// 控制对象主键Id
        /// </summary>
        public string ControlId { get; set; }
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSucceed { get; set; }
        /// <summary>
        /// 相应日志
        /// </summary>
        public string Log { get; set; }
        /// <summary>
        /// 保存日志的时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Ignore keeps this property out of the table; its text is rebuilt from CreateTime on
        /// every read.
        /// </summary>
        [Ignore]
        public string CreateTimeDisplay => CreateTime.ToString("yyyy-MM-dd hh:mm:ss");
        [Ignore]
        public string ControlTypeDisplay
        {
            get
            {
                // Codes 0, 1 and 2 map to fixed labels, and any other code gives an empty string;
                // for example, ControlType 5 shows as "".
                switch (ControlType)
                {
                    case 0:
                        return "设备";
                    case 1:
                        return "拼接";
                    case 2:
                        return "集群";
                    default:
                        return "";
                }
            }
        }
    }
}
