using ZendeTix.Core.Foundation;
using ZendeTix.Core.Util;

namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// 关联设备文件Api Models
    /// </summary>
    public class reFileAndDevsApiModel : ViewModelBase
    {
        /// <summary>
        /// The progress fields are public but views must assign through the properties, or no
        /// change notification is raised.
        /// </summary>
        public bool _hidden;
        public double _progress;
        public string _percentage1;
        /// <summary>
        /// Play toggles the play control's state and notifies the view.
        /// </summary>
        private bool _play;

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
        /// 播放所属范围 1.text 文本类型表示播放百分比 2.图片 图片类型表播放持续时间
        /// </summary>		
        public int? percentage { get; set; }
        /// <summary>
        /// 进度条是否显示
        /// </summary>
        public bool hidden
        {
            get => _hidden;
            set => Set(ref _hidden, value);
        }

        /// <summary>
        /// 进度条
        /// </summary>
        public double progress
        {
            get => _progress;
            set => Set(ref _progress, value);
        }

        /// <summary>
        /// 进度百分比
        /// </summary>
        public string percentage1
        {
            get => _percentage1;
            set => Set(ref _percentage1, value);
        }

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
        /// 关联文件Model
        /// </summary>			
        public reFileApiModel file { get; set; }

        /// <summary>
        /// 播放控件状态
        /// </summary>
        public bool Play {
            get => _play;
            set => Set(ref _play, value);
        }

        /// <summary>
        /// Plain flag with no notification; setting it does not refresh a bound view.
        /// </summary>
        public bool state { get; set; }

    }

}
