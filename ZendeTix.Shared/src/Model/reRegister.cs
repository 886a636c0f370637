using ZendeTix.Core.Config;

namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// Registration step state; sendcode and SendCodeStr hold the same code as int and string.
    /// </summary>
    public class reRegister
    {
        /// <summary>
        /// 发送验证码
        /// </summary>
        public int sendcode { get; set; }
        /// <summary>
        /// 发送验证码
        /// </summary>
        public string SendCodeStr { get; set; }
        /// <summary>
        /// 用户Id
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// 手机
        /// </summary>
        public string PhoneNumber { get; set; }
        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 注册状态
        /// </summary>
        public RegisterStateType Stats { get; set; }
    }
}
