using System;
using System.Collections.Generic;

namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// 设备基础Api Models
    /// </summary>
    public class reDevsBaseApiModel
    {
        /// <summary>
        /// 主键Id
        /// </summary>		
        public int id { get; set; }
        /// <summary>
        /// 设备mac地址
        /// </summary>		
        public string mac { get; set; }
        /// <summary>
        /// 设备唯一标识码
        /// </summary>		
        public string udid { get; set; }
        /// <summary>
        /// 用户id
        /// </summary>		
        public int? userid { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>		
        public string name { get; set; }
        /// <summary>
        /// 设备启用与否
        /// </summary>		
        public bool enable { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>		
        public DateTime? createtime { get; set; }
        /// <summary>
        /// 添加时间
        /// </summary>		
        public DateTime? addtime { get; set; }
        /// <summary>
        /// 设备类型,0:显示设备，1:等拼用led
        /// </summary>		
        public int type { get; set; }
        /// <summary>
        /// 所在房间id
        /// </summary>		
        public int? houseid { get; set; }
        /// <summary>
        /// 所属房间名称
        /// </summary>		
        public string housename { get; set; }
        /// <summary>
        /// 关联设备遮挡信息Model
        /// </summary>			
        public reOPsApiModel ops { get; set; }
    }

    /// <summary>
    /// 设备基础信息
    /// </summary>
    public class reDevsBaseInfoApiModel
    {
        /// <summary>
        /// 主键Id
        /// </summary>		
        public int id { get; set; }
        /// <summary>
        /// 设备唯一标识码
        /// </summary>		
        public string udid { get; set; }
        /// <summary>
        /// 设备mac地址
        /// </summary>		
        public string mac { get; set; }
        /// <summary>
        /// 设备归属集群【集合】
        /// </summary>		
        public List<int> mergeid { get; set; }
        /// <summary>
        /// 所在房间id
        /// </summary>		
        public int houseid { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>		
        public string name { get; set; }
    }
    /// <summary>
    /// Occlusion data attached to a device; lattice is a coordinate string kept as sent.
    /// </summary>
    public class reOPsApiModel
    {
        /// <summary>
        /// 主键Id
        /// </summary>		
        public int id { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>		
        public string name { get; set; }
        /// <summary>
        /// 点阵坐标
        /// </summary>		
        public string lattice { get; set; }
        /// <summary>
        /// 图片路径
        /// </summary>		
        public string occlusionimagepath { get; set; }
    }
}
