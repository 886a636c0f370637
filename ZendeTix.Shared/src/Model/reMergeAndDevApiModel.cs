namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// A device's place inside a merge group; inherits every device field so one record carries
    /// both device and layout. x and y are double, unlike the string fields in
    /// reMergeAndDevBaseApiModel.
    /// </summary>
    public class reMergeAndDevApiModel : reDevsBaseApiModel
    {
        /// <summary>
        /// 拼接设备关联Id
        /// </summary>
        public int mergeanddevid { get; set; }
        /// <summary>
        /// X轴
        /// </summary>
        public double x { get; set; }
        /// <summary>
        /// Y轴
        /// </summary>
        public double y { get; set; }
        /// <summary>
        /// 行数：多行多列
        /// </summary>
        public int row { get; set; }
        /// <summary>
        /// 列数：多行多列
        /// </summary>
        public int column { get; set; }
        /// <summary>
        /// 是否主屏：多行多列
        /// </summary>
        public bool main { get; set; }
        /// <summary>
        /// 设备id
        /// </summary>
        public int devid { get; set; }
        /// <summary>
        /// 设备udid
        /// </summary>
        public string devudid { get; set; }
        /// <summary>
        /// 拼接id
        /// </summary>
        public int mergeid { get; set; }
        /// <summary>
        /// 变更Model
        /// </summary>
        public reMergeBaseApiModel merge { get; set; }
    }

    /// <summary>
    /// 拼接屏主座标信息Api Models
    /// </summary>
    public class reMergeAndDevBaseApiModel
    {
        /// <summary>
        /// 主键Id
        /// </summary>		
        public int id { get; set; }
        /// <summary>
        /// X轴
        /// </summary>		
        public string x { get; set; }
        /// <summary>
        /// Y轴
        /// </summary>		
        public string y { get; set; }
        /// <summary>
        /// 行数：多行多列
        /// </summary>			
        public int row { get; set; }
        /// <summary>
        /// 列数：多行多列
        /// </summary>		
        public string column { get; set; }
        /// <summary>
        /// 是否主屏：多行多列
        /// </summary>		
        public bool main { get; set; }

        /// <summary>
        /// 设备id
        /// </summary>
        public int devid { get; set; }
        /// <summary>
        /// 设备udid
        /// </summary>
        public string devudid { get; set; }
        /// <summary>
        /// 拼接id
        /// </summary>
        public int mergeid { get; set; }
        /// <summary>
        /// 变更Model
        /// </summary>
        public reMergeBaseApiModel merge { get; set; }
    }
}
