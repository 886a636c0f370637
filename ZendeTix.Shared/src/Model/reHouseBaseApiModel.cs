/*
 * House entry for display whose name, local, OnLineColor, State and IsCheck write through the
 * inherited Set helper, while id is a plain auto-property.
 */
using ZendeTix.Core.Foundation;
using ZendeTix.Shared.Resx;
using Xamarin.Forms;

namespace ZendeTix.Shared.Model
{
    public class reHouseBaseApiModel : ViewModelBase
    {
        private string _name;
        private string _local;
        /// <summary>
        /// Each new house starts with Gray until a caller sets another color.
        /// </summary>
        private Color _onLineColor = Color.Gray;
        private DevStateModel _state;
        private bool _isCheck;

        /// <summary>
        /// 主键ID
        /// </summary>
        public int id { get; set; }

        public string name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public string local
        {
            get => _local;
            set => Set(ref _local, value);
        }

        /// <summary>
        /// 房间在线色
        /// </summary>
        public Color OnLineColor
        {
            get => _onLineColor;
            set => Set(ref _onLineColor, value);
        }

        /// <summary>
        /// 房间状态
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
