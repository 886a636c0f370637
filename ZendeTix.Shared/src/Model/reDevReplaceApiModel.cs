namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// 设备替换Model
    /// </summary>
    public class reDevReplaceApiModel
    {
        /// <summary>
        /// 设备Id
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 替换后的设备唯一吗
        /// </summary>
        public string newudid { get; set; }
    }
}
