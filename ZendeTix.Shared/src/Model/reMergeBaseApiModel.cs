namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// 拼接或集群Api基础Model
    /// </summary>
    public class reMergeBaseApiModel
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 宽
        /// </summary>
        public string width { get; set; }
        /// <summary>
        /// 高
        /// </summary>
        public string height { get; set; }
        /// <summary>
        /// 创建者Id
        /// </summary>		
        public int userid { get; set; }
    }
}
