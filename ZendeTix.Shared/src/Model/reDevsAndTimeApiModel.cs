using System;
using System.Collections.Generic;

namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// Play schedule window for a device, group or room, with per weekday rows in devsandweek and a
    /// week string alongside.
    /// </summary>
    public class reDevsAndTimeApiModel
    {
        /// <summary>
        /// 主键id
        /// </summary>		
        public int id { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>		
        public DateTime starttime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>		
        public DateTime endtime { get; set; }
        /// <summary>
        /// 设备id
        /// </summary>		
        public int devid { get; set; }
        /// <summary>
        /// 拼接集群Id
        /// </summary>		
        public int mergeid { get; set; }
        /// <summary>
        /// 房间Id
        /// </summary>		
        public int houseid { get; set; }
        /// <summary>
        /// 关联设备时间星期计划Api Models
        /// </summary>		
        public List<reDevsAndWeekApiModel> devsandweek { get; set; }
        /// <summary>
        /// 周期
        /// </summary>
        public string week { get; set; }
    }

    /// <summary>
    /// One weekday row linked to a schedule by devandtimeid; week is a byte.
    /// </summary>
    public class reDevsAndWeekApiModel
    {
        /// <summary>
        /// 主键id
        /// </summary>		
        public int id { get; set; }
        /// <summary>
        /// 时间计划id
        /// </summary>		
        public int devandtimeid { get; set; }
        /// <summary>
        /// 星期几
        /// </summary>		
        public byte week { get; set; }
    }
}
