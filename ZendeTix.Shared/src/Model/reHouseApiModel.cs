using System.Collections.Generic;

namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// Room as sent to or read from the server, carrying its devices through the inherited devs
    /// list.
    /// </summary>
    public class reHouseApiModel: reHouseApiBase
    {
        /// <summary>
        /// 主键Id
        /// </summary>		
        public int id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>		
        public string name { get; set; }
        /// <summary>
        /// 房间位置
        /// </summary>			
        public string local { get; set; }
    }

    /// <summary>
    /// Shared base so both owned and shared room models expose the same devs list.
    /// </summary>
    public class reHouseApiBase
    {
        /// <summary>
        /// 变更Models
        /// </summary>
        public List<reDevsBaseApiModel> devs { get; set; }
    }

    /// <summary>
    /// A room shared between accounts, holding both owner and receiving user contact data; extime
    /// is kept as the raw string the server returns.
    /// </summary>
    public class reHouseShareApiModel : reHouseApiBase
    {
        /// <summary>
        /// 主键Id
        /// </summary>		
        public int id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>		
        public string housename { get; set; }
        /// <summary>
        /// 房间Id
        /// </summary>		
        public int houseid { get; set; }
        /// <summary>
        /// 房主姓名
        /// </summary>
        public string houseownername { get; set; }
        /// <summary>
        /// 房主电话
        /// </summary>		
        public string houseownerphone { get; set; }
        /// <summary>
        /// 房主邮箱
        /// </summary>		
        public string houseowneremail { get; set; }
        /// <summary>
        /// 名称
        /// </summary>		
        public string username { get; set; }
        /// <summary>
        /// 电话
        /// </summary>		
        public string userphone { get; set; }
        /// <summary>
        /// 邮箱
        /// </summary>		
        public string useremail { get; set; }
        /// <summary>
        /// 用户Id
        /// </summary>		
        public int userid { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        public string extime { get; set; }
        /// <summary>
        /// 位置
        /// </summary>			
        public string loc { get; set; }
    }
}
