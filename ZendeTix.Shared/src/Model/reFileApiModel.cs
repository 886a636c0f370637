using ZendeTix.Core;
using ZendeTix.Core.Config;
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Util;
using System;
using Xamarin.Forms;

namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// 文件Api Models
    /// </summary>
    public class reFileApiModel
    {

        /// <summary>
        /// Parameterless constructor kept so deserialization can create instances.
        /// </summary>
        public reFileApiModel()
        {
        }

        /// <summary>
        /// 主键Id
        /// </summary>		
        public int? id { get; set; }
        /// <summary>
        /// 文件类型
        /// </summary>		
        public int? filetype { get; set; }
        /// <summary>
        /// 文件所属播放计划
        /// </summary>		
        public int? fileplan { get; set; }
        /// <summary>
        /// 文件名称：无扩展名
        /// </summary>		
        public string filename { get; set; }
        /// <summary>
        /// 创建用户
        /// </summary>		
        public string username { get; set; }
        /// <summary>
        /// 文件完整路径
        /// </summary>		
        public string fileurl { get; set; }
        /// <summary>
        /// 文件相对路径
        /// </summary>		
        public string filepath { get; set; }
        /// <summary>
        /// 视频文件裁剪大图路径
        /// </summary>		
        public string cuttingpath { get; set; }
        /// <summary>
        /// 视频文件缩略图路径
        /// </summary>		
        public string thumbnailpath { get; set; }
        /// <summary>
        /// fsp文件路径
        /// </summary>		
        public string fsppath { get; set; }
        /// <summary>
        /// zip
        /// </summary>
        public string zippath { get; set; }
        /// <summary>
        /// 文件是否可用
        /// </summary>		
        public bool endable { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDateTime { get; set; }
        /// <summary>
        /// 视频帧数
        /// </summary>
        public int FrameCount { get; set; }

        /// <summary>
        /// Alternative file URL kept beside fileurl; not part of the documented server fields.
        /// </summary>
        public string tempfileurl { get; set; }

        /// <summary>
        /// 列表项尺寸
        /// </summary>
        public double width { get; set; } = (DefaultConfig.ScreenWidth - 20) / 4;
    }

    /// <summary>
    /// Flattened join of a file with its device or group assignment; fileanddevsid keeps the link
    /// id apart from the inherited file id.
    /// </summary>
    public class reFileAndDevsAndFileApiModel : reFileApiModel
    {
        /// <summary>
        /// 主键Id
        /// </summary>		
        public int? fileanddevsid { get; set; }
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
    }
}
