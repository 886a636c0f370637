using ZendeTix.Core.Config;
using SQLite;
using System;
using Xamarin.Forms;

namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// 接收日志
    /// </summary>
    public class LogReceivedModel
    {
        /// <summary>
        /// SQLite assigns Id on insert.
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
        /// 相应日志
        /// </summary>
        public string Log { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 显示日志时间
        /// </summary>
        [Ignore]
        public string CreateTimeDisplay => CreateTime.ToString("yyyy-MM-dd hh:mm:ss");
        /// <summary>
        /// 显示日志类型
        /// </summary>
        [Ignore]
        public string ControlTypeDisplay
        {
            get
            {
                // Same mapping as LogSendModel; keep both in step, and unknown values give an
                // empty string.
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
