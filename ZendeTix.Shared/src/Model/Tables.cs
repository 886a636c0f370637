namespace ZendeTix.Shared.Model
{
    // 只用于分类统计. 例子参考 ProductLogLogic
    public enum GroupBy
    {
        /// <summary>
        /// Later members count on from 1, so City is 2 and County is 3.
        /// </summary>
        Province = 1,           // 按省
        City,
        County,
    }

    // 库存单位
    public enum DT
    {
        F0, //:"袋"
        F1, //:"箱"
        F2, //:"桶"
        F3, //:"件"
        F4, //:"支"
        F5, //:"瓶"
        F6, //:"罐"
        F7, //:"包"
        F8, //:"件"
        F9, //:"盒"
        F10, //:"斤"
    }

    // 支付方式
    public enum MSAccountDetailType
    {
        /// <summary>
        /// Subsidy has the value 2.
        /// </summary>
        Cash = 1,
        Subsidy
    }

    // 订单状态 
    public enum OrderStatus
    {
        /// <summary>
        /// Values are fixed because they are exchanged with the backend. Reordering the members
        /// would change their meaning.
        /// </summary>
        PendingService = 0, // 农户或机构已经提交订单,等待农技服务
        ReceivedOrder = 1,
        Prescrbed = 2,
        Done = 3,
        Cancel = 4,
        FarmerEvaluated = 5, // 农技已经评价
        PrescriptionEvaluated = 6, // 专家评价
        AllEvaluated = 7, // 双向评价
    }

    public enum eGender
    {
        None = 0,
        Man,
        Woman,
    }

    public enum EPackageType
    {
        Android = 0,
        IOS,
    }

    // 专家和农技的状态
    public enum ExpertOnlineState
    {
        Online = 1, // 工作中
        Offline = 0, // 休息中
    }

    public enum RealStatus
    {
        /// <summary>
        /// Value 3 is not defined. Verified status is 4.
        /// </summary>
        未认证 = 0,
        审核中 = 1,
        未通过 = 2,
        已认证 = 4,
    }

    public enum RegisterStateType
    {
        OK = 0,                 //可以注册要的手机号
        Error = 1,              //手机号无法使用
        SMSServerError = 2,     //短信服务器返回错误
        EMSServerError = 3,     //邮箱MailKit客户端发送短信失败
        NoSmsServer = 4,        //沒有短信接口
        NoEmsServer = 5,        //邮件MailKit客户端发送短信失败
        DataBaseInsertError = 6,//将临时内存数据插入用户资料库失败
        UserExisted = 7,        //使用者已經存在
        UserDisExisted = 8,     //使用者不存在
        ModelState = 9,         //模型不可用
        PasswordIsEmpty = 10,   //密码为空
        PasswordNoSame = 11     //两次密码不一样
    }

    public enum ServiceOrderRequestState
    {
        Begin = 1,
        Running,
        Done,       // 非超时情况下正常完成
        Cancel
    }

    // 服务订单可以被搜索到的范围，如果是个范围，就只能当前区域搜索，如果是全国，增加的时候需要从API推送
    public enum ServiceOrderSeekRegion
    {
        Nearby = 1,      // 附近
        Local,           // 当前
        Backend,         // 后台

    }

    public enum Collation
    {
        /// <summary>
        /// A-Z
        /// </summary>
        Asc = 1,

        /// <summary>
        /// Z-A
        /// </summary>
        Desc,
    }

    public enum eMsgCmd
    {
        /// <summary>
        /// Command codes sent over the websocket. The gaps between numbers are intentional, so each
        /// value must stay as given.
        /// </summary>
        HeatBeat = 0,
        wsDevStats = 26,            // 获取风机通用状态
        wsUploadProgress = 27,      // 图片上传进度查询
        wsFeedback = 28,            // 获取风机反馈信息(最近1次)(工厂模式)
        wsBatchControl = 41,        // 风机-批量控制
        wsDevConfigure = 42,        // 风机-配置读/写
        wsFileParameter = 43,       // 风机-文件数据量查询
        wsFileDelete = 44,          // 风机-文件删除
        wsPeriodTime = 45,          // 风机-工作周期
        wsDevControl = 46,          // 风机-单机控制
        wsWifi = 47,                // 风机-WIFI设置(工厂模式)
        wsFileModify = 49,          // 风机-文件内容修改(Upload)
        wsLogin = 1,
    }

    /// <summary>
    /// Value of a control frame (wsDevControl).
    /// </summary>
    public enum eControl
    {
        End = 0,
        Play = 1,
        Pause = 2,
        Off = 3,
        On = 4,
        Restart = 5,
        PlayFile = 6,
        Brightness = 7,
        AngleConform = 8,
        MergePosition = 9,
    }

    /// <summary>
    /// Brightness sent for night and day.
    /// </summary>
    public enum eBrightness
    {
        Dark = 7,
        Light = 9,
    }

    /// <summary>
    /// The command a feedback frame answers.
    /// </summary>
    public static class eFeedback
    {
        public const int SetWifi = (int)eMsgCmd.wsWifi;
        public const int FileModify = (int)eMsgCmd.wsFileModify;
    }

    /// <summary>
    /// The server's filetype values.
    /// </summary>
    public enum FileType
    {
        模板 = 2,
    }

    /// <summary>
    /// Same names and order as System.Net.WebSockets.WebSocketState, so its values are 0 to 6.
    /// </summary>
    public enum WebSocketState
    {
        None,
        Connecting,
        Open,
        CloseSent,
        CloseReceived,
        Closed,
        Aborted
    }

    public enum WebSocket4NetState
    {
        /// <summary>
        /// Starts at -1, so Connecting is 0 and Closed is 3.
        /// </summary>
        None = -1,
        Connecting,
        Open,
        Closing,
        Closed
    }
    // 经纬度范围
    // 海口市: 东经 109°45′至11 1°05′, 北纬 19°32′至20°07′
    // 三亚市: 东经 108째24′至109째50′, 北纬 18째09′至18째37′
    // 琼海市: 东经 110°16′-110°39′, 北纬19°01′-19°21′ or 18°28′N至20°09′N，东经109°36′E至110°39′E
    public enum Region
    {
        Haikou = 1,
        Sanya = 2,
        Sansha = 3,
        Danzhou = 4,
        Wuzhishan = 5,
        /// <summary>
        /// Numbered after Yangpu (19), so no other region's value changes.
        /// </summary>
        Wenchang = 20,
        Qionghai = 6,
        Wanning = 7,
        Dongfang = 8,
        Anding = 9,
        Tunchang = 10,
        Chengmai = 11,
        Lingao = 12,
        Baisha = 13,
        Changjiang = 14,
        Ledong = 15,
        Lingshui = 16,
        Baoting = 17,
        Qiongzhong = 18,
        Yangpu = 19,
    }

    // 目前只有海南省
    public enum Province
    {
        /// <summary>
        /// The only member, so every record uses the value 1.
        /// </summary>
        Hainan = 1,
    }
}
