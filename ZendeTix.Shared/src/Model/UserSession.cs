/*
 * Keeps the current user's state in static properties, so the whole process shares one copy that
 * any code can read or overwrite without holding an instance. Profile fields here mirror those of
 * UserInfoViewModel, and the class also holds login inputs, counters and the access token. Clear
 * resets only the profile subset, so values outside that subset survive a call to it.
 */
#region 用户当前状态
namespace ZendeTix.Shared.Model
{
    public class UserSession
    {
        /// <summary>
        /// Static int that starts at 0 until some code assigns it.
        /// </summary>
        public static int Order { get; set; }
        public static string userAccount { get; set; }

        public static string userPwd { get; set; }
        public static string RegionNumber { get; set; }
        public static string RegionName { get; set; }
        public static int ihCount { get; set; }
        public static int iwCount { get; set; }
        public static string pwd1 { get; set; }
        /// <summary>
        /// OnLine1, Server and ConnectionWS are ints that start at 0 until set.
        /// </summary>
        public static int OnLine1 { get; set; }
        public static string inputEmail { get; set; }
        public static string inputEmail1 { get; set; }
        public static string inputPhoneNumber { get; set; }
        public static int Server { get; set; }
        public static int ConnectionWS { get; set; }

        /// <summary>
        /// qq
        /// </summary>
        public static string qq { get; set; }
        /// <summary>
        /// 电子邮件地址
        /// </summary>
        public static string email { get; set; }
        /// <summary>
        /// 电子邮件已确认检查
        /// </summary>
        public static bool emailconfirmed { get; set; }
        /// <summary>
        /// 手机已确认检查
        /// </summary>
        public static bool phonenumberconfirmed { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public static bool gender { get; set; }
        /// <summary>
        /// 省市县
        /// </summary>
        public static string city { get; set; }
        /// <summary>
        /// 省
        /// </summary>
        public static string province { get; set; }
        /// <summary>
        /// 国家
        /// </summary>
        public static string country { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public static string avatarurl { get; set; }
        /// <summary>
        /// QQOpenId
        /// </summary>
        public static string openid { get; set; }
        /// <summary>
        /// 第三方登录已完成
        /// </summary>
        public static bool hasregistered { get; set; }
        /// <summary>
        /// 登录厂商
        /// </summary>
        public static string loginprovider { get; set; }
        /// <summary>
        /// 手机号码
        /// </summary>
        public static string phonenumber { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public static string username { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public static string nickname { get; set; }
        /// <summary>
        /// 主键ID
        /// </summary>
        public static string id { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public static bool ismale { get; set; }
        /// <summary>
        /// 是否为管理员
        /// </summary>
        public static bool isadmin { get; set; }
        /// <summary>
        /// 是否为上级代理
        /// </summary>
        public static bool isproxy { get; set; }
        /// <summary>
        /// 当前终端所属显示家庭
        /// </summary>
        public static int currenthouseid { get; set; }
        /// <summary>
        /// 共享过期时间
        /// </summary>
        public static string shareexptime { get; set; }
        /// <summary>
        /// 唯一通用设备识别码
        /// </summary>
        public static string udid { get; set; }
        /// <summary>
        /// 自动登录用
        /// </summary>
        public static string hashedpsw { get; set; }

        /// <summary>
        /// False by default until some caller sets it.
        /// </summary>
        public static bool AutoLogin { get; set; }

        /// <summary>
        /// access_token
        /// </summary>
        public static string AccessToken { get; set; }

        #region 方法
        /// <summary>
        /// Sets strings to string.Empty and flags to false for qq, email, id, the two confirmation
        /// flags, gender, the location fields, avatarurl, openid, hasregistered, loginprovider,
        /// phonenumber, username and nickname. It does not touch Order, userAccount, userPwd, the
        /// region, count and input fields, ismale, isadmin, isproxy, currenthouseid, shareexptime,
        /// udid, hashedpsw, AutoLogin or AccessToken.
        /// </summary>
        public static void Clear()
        {
            qq = string.Empty;
            email = string.Empty;
            // In this class id is a string, unlike the int id of UserInfoViewModel, so it resets
            // to string.Empty rather than 0.
            id = string.Empty;
            emailconfirmed = false;
            phonenumberconfirmed = false;
            gender = false;
            city = string.Empty;
            province = string.Empty;
            country = string.Empty;
            avatarurl = string.Empty;
            openid = string.Empty;
            hasregistered = false;
            loginprovider = string.Empty;
            phonenumber = string.Empty;
            username = string.Empty;
            nickname = string.Empty;
        }
        #endregion
    }
}
#endregion
