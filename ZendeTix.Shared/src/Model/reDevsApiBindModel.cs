using System.Collections.Generic;

namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// 设备模型绑定使用
    /// </summary>
    public class reDevsApiBindModel
    {
        /// <summary>
        /// 主键Id
        /// </summary>		
        public int id { get; set; }

        /// <summary>
        /// 唯一通用设备识别码
        /// </summary>
        public string udid { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 所在房间id
        /// </summary>	
        public int houseId { get; set; }

        /// <summary>
        /// 设备半径
        /// </summary>
        public string radius { get; set; }

        /// <summary>
        /// OPS信息
        /// </summary>
        public reOPsApiModel ops { get; set; }
        /// <summary>
        /// 变更Models
        /// </summary>
        public List<reMergeAndDevApiModel> mergeanddev { get; set; }
        /// <summary>
        /// 关联文件models
        /// </summary>
        public List<reFileAndDevsApiModel> fileanddevs { get; set; }

    }
}
