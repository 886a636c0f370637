using System;

#region 用户当前状态
namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// Guid id, unlike the int ids in the API models.
    /// </summary>
    public class User
    {
        public User()
        {

        }
        public Guid id { get; set; }
        /// <summary>
        /// 工号
        /// </summary>
        public string CNo { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string PhoneNo { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string PType { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string Icon { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 职位
        /// </summary>
        public string JobTitle { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }
    }
}
#endregion
