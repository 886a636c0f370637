namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// File assignment within a merge group, plain data without change notification.
    /// </summary>
    public class reMergeFileAndDevsApiModel
    {
        /// <summary>
        /// 主键Id
        /// </summary>		
        public int? id { get; set; }
        /// <summary>
        /// 设备Id
        /// </summary>		
        public int? devid { get; set; }
        /// <summary>
        /// 拼接集群Id
        /// </summary>		
        public int? mergeid { get; set; }
        /// <summary>
        /// 房间Id
        /// </summary>		
        public int? houseid { get; set; }
        /// <summary>
        /// 文件Id
        /// </summary>		
        public int? fileid { get; set; }
        /// <summary>
        /// 播放顺序
        /// </summary>		
        public int? playorder { get; set; }
        /// <summary>
        /// 播放次数
        /// </summary>		
        public int? playcount { get; set; }
        /// <summary>
        /// 显示时长：一次显示的时长长度的时间
        /// </summary>			
        public string residencetime { get; set; }

        /// <summary>
        /// 文件
        /// </summary>
        public reFileApiModel file { get; set; }

    }

    /// <summary>
    /// One tile of a spliced file, placed by row and column; framecount is a string here whereas
    /// the file model uses int.
    /// </summary>
    public class filesplicingitem
    {
        /// <summary>
        /// 主键Id
        /// </summary>		
        public int? id { get; set; }
        /// <summary>
        /// 列
        /// </summary>		
        public int? column { get; set; }
        /// <summary>
        /// 文件Id
        /// </summary>		
        public int? fileid { get; set; }
        /// <summary>
        /// 文件路径
        /// </summary>		
        public string fileurl { get; set; }
        /// <summary>
        /// 排
        /// </summary>		
        public int? row { get; set; }
        /// <summary>
        /// 主屏Id
        /// </summary>		
        public int? devid { get; set; }
        /// <summary>
        /// Path stored alongside fileurl without a doc comment.
        /// </summary>
        public string path { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>		
        public System.DateTime? createdatetime { get; set; }
        public bool? filestatus { get; set; }
        public string framecount { get; set; }

    }
}
