/*
 * Two request shapes: reFileOrderApiModel gives one file an order value for a device, merge or
 * house target, and reAddUserShares carries UDID, phone, email and an expiry time.
 */
using System;

namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// fileid and order are plain ints that default to 0, while the three targets are nullable, so
    /// targets left unset stay null.
    /// </summary>
    public class reFileOrderApiModel
    {
        /// <summary>
        /// 文件标示
        /// </summary>
        public int fileid { get; set; }
        /// <summary>
        /// 设备标示
        /// </summary>
        public int? devid { get; set; }
        /// <summary>
        /// 拼接标示
        /// </summary>
        public int? mergeid { get; set; }
        /// <summary>
        /// 房间标示
        /// </summary>
        public int? houseid { get; set; }
        /// <summary>
        /// 排序字段
        /// </summary>
        public int order { get; set; }
    }

    public class reAddUserShares
    {
        public string userUDID { get; set; }
        public string userPhone { get; set; }
        public string userEmail { get; set; }
        /// <summary>
        /// Non-nullable, so it holds DateTime.MinValue if never set.
        /// </summary>
        public DateTime exprietime { get; set; }
    }
}
