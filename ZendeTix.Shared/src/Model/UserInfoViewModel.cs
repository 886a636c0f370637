using System.Collections.Generic;

#region 用户信息视图模型
namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// Payload of the account endpoint; property names are lower case so they match the JSON field
    /// names, and renaming one changes what is bound. The lists stay null when the server omits
    /// them.
    /// </summary>
    public class UserInfoViewModel
    {
        /// <summary>
        /// Public parameterless constructor so a serializer can create the object before filling
        /// properties.
        /// </summary>
        public UserInfoViewModel()
        {

        }

        /// <summary>
        /// qq
        /// </summary>
        public string qq { get; set; }
        /// <summary>
        /// 电子邮件地址
        /// </summary>
        public string email { get; set; }
        /// <summary>
        /// 电子邮件已确认检查
        /// </summary>
        public bool emailconfirmed { get; set; }
        /// <summary>
        /// 手机已确认检查
        /// </summary>
        public bool phonenumberconfirmed { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public bool gender { get; set; }
        /// <summary>
        /// 省市县
        /// </summary>
        public string city { get; set; }
        /// <summary>
        /// 省
        /// </summary>
        public string province { get; set; }
        /// <summary>
        /// 国家
        /// </summary>
        public string country { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string avatarurl { get; set; }
        /// <summary>
        /// QQOpenId
        /// </summary>
        public string openid { get; set; }
        /// <summary>
        /// 第三方登录已完成
        /// </summary>
        public bool hasregistered { get; set; }
        /// <summary>
        /// 登录厂商
        /// </summary>
        public string loginprovider { get; set; }
        /// <summary>
        /// 手机号码
        /// </summary>
        public string phonenumber { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string username { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; }
        /// <summary>
        /// 主键ID
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public bool ismale { get; set; }
        /// <summary>
        /// 是否为管理员
        /// </summary>
        public bool isadmin { get; set; }
        /// <summary>
        /// 是否为上级代理
        /// </summary>
        public bool isproxy { get; set; }
        /// <summary>
        /// 当前终端所属显示家庭
        /// </summary>
        public int currenthouseid { get; set; }
        /// <summary>
        /// 共享过期时间
        /// </summary>
        public string shareexptime { get; set; }

        /// <summary>
        /// 唯一通用设备识别码
        /// </summary>
        public string udid { get; set; }
        /// <summary>
        /// 设备列表
        /// </summary>
        public List<reDevsApiModel> devs { get; set; }
        /// <summary>
        /// 房间列表
        /// </summary>
        public List<reHouseBaseApiModel> house { get; set; }
        /// <summary>
        /// 集群列表
        /// </summary>
        public List<reMergeApiModel> merge { get; set; }
        /// <summary>
        /// 本账户共享列表
        /// </summary>
        public List<reUserShares> shareuser { get; set; }
        /// <summary>
        /// 共享本账户列表
        /// </summary>
        public List<reUserShares> beshareuser { get; set; }
        /// <summary>
        /// 自动登录用
        /// </summary>
        public string hashedpsw { get; set; }
    }
}
#endregion
