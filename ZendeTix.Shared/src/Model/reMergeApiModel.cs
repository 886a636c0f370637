using ZendeTix.Core.Foundation;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// Spliced or clustered screen group bound to UI; only State and IsCheck notify. width and
    /// height are double here but string in reMergeBaseApiModel, so the two are not
    /// interchangeable.
    /// </summary>
    public class reMergeApiModel : ViewModelBase
    {
        private DevStateModel _state;
        private bool _isCheck;

        /// <summary>
        /// 主键ID
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 拼接屏名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 宽
        /// </summary>
        public double width { get; set; }
        /// <summary>
        /// 高
        /// </summary>
        public double height { get; set; }
        /// <summary>
        /// 行数：多少行
        /// </summary>
        public int rowCount { get; set; }
        /// <summary>
        /// 列数：多少列
        /// </summary>
        public int columnCount { get; set; }
        /// <summary>
        /// 屏幕之间的间距
        /// </summary>
        public int deviceRadius { get; set; }
        /// <summary>
        /// 屏幕叫数
        /// </summary>
        public string tangentialCircle { get; set; }
        /// <summary>
        /// 创建者Id
        /// </summary>		
        public int userid { get; set; }
        /// <summary>
        /// 变更Models
        /// </summary>
        public List<reMergeAndDevApiModel> mergeanddev { get; set; }

        /// <summary>
        /// 拼接状态
        /// </summary>
        public DevStateModel State
        {
            get => _state;
            set => Set(ref _state, value);
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsCheck
        {
            get => _isCheck;
            set => Set(ref _isCheck, value);
        }
    }
}
