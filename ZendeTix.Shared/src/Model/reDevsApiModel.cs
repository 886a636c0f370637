/*
 * Device entry that combines the fields received from the API with bindable UI state. The
 * properties name, OnLineColor, State and IsCheck write through the inherited Set helper, and the
 * rest are plain auto-properties. The copy constructor builds a second instance from an existing
 * one, copying scalar values and building new lists that hold the same elements.
 */
using ZendeTix.Core.Foundation;
using ZendeTix.Core.Util;
using ZendeTix.Shared.Resx;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZendeTix.Shared.Model
{
    public class reDevsApiModel : ViewModelBase
    {
        /// <summary>
        /// Every new device, including one made by the copy constructor, shows Gray until
        /// OnLineColor is set.
        /// </summary>
        private Color _onLineColor = Color.Gray;
        private string _name;
        private DevStateModel _state;
        private bool _isCheck;

        public reDevsApiModel()
        {
        }

        /// <summary>
        /// Copies id through ops from the source, and name goes through its Set-backed setter. ops
        /// is a reference assignment, so both instances share one reModel object. OnLineColor,
        /// State, IsCheck and IsReceive are not copied and keep their defaults.
        /// </summary>
        public reDevsApiModel(reDevsApiModel _d)
        {
            id = _d.id;
            mac = _d.mac;
            udid = _d.udid;
            userid = _d.userid;
            name = _d.name;
            radius = _d.radius;
            enable = _d.enable;
            createtime = _d.createtime;
            addtime = _d.addtime;
            type = _d.type;
            houseid = _d.houseid;
            housename = _d.housename;
            ops = _d.ops;

            // When the source list is null, this instance keeps a null list. Otherwise a new list
            // is created if the helper check calls for it, then cleared and filled with the
            // source's elements, so adding to or removing from one list does not change the other,
            // but the elements are shared.
            if (_d.mergeanddev != null)
            {
                if (StringHelper.IsNullOrEmpty(mergeanddev))
                {
                    mergeanddev = new List<reMergeAndDevBaseApiModel>();
                }
                mergeanddev.Clear();
                mergeanddev.AddRange(_d.mergeanddev);
            }

            // Same pattern as mergeanddev: a null source leaves fileanddevs null.
            if (_d.fileanddevs != null)
            {
                if (StringHelper.IsNullOrEmpty(fileanddevs))
                {
                    fileanddevs = new List<reFileAndDevsApiModel>();
                }

                fileanddevs.Clear();
                fileanddevs.AddRange(_d.fileanddevs);
            }
        }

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
        public int userid { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>		
        public string name
        {
            get => _name;
            set => Set(ref _name, value);
        }


        /// <summary>
        /// 设备半径
        /// </summary>			
        public string radius { get; set; }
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
        /// 设备类型,0:显示设备，1:等拼用led,2:集群物理屏
        /// </summary>		
        public int type { get; set; }
        /// <summary>
        /// 所在房间id
        /// </summary>		
        public int houseid { get; set; }
        /// <summary>
        /// 所属房间名称
        /// </summary>		
        public string housename { get; set; }
        /// <summary>
        /// 关联设备遮挡信息Models
        /// </summary>			
        public reOPsApiModel ops { get; set; }
        /// <summary>
        /// 变更Models
        /// </summary>
        public List<reMergeAndDevBaseApiModel> mergeanddev { get; set; }
        /// <summary>
        /// 关联文件models
        /// </summary>
        public List<reFileAndDevsApiModel> fileanddevs { get; set; }

        /// <summary>
        /// 设备在线色
        /// </summary>
        public Color OnLineColor
        {
            get => _onLineColor;
            set => Set(ref _onLineColor, value);
        }

        /// <summary>
        /// 设备状态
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

        /// <summary>
        /// 是否有接收文件
        /// </summary>
        public bool IsReceive { get; set; }
    }
}
