using ZendeTix.Core.Config;

namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// API请求服务器后的响应结果模型
    /// </summary>
    public class reApiRespModel<T>
    {
        /// <summary>
        /// 错误代码
        /// </summary>
        public string errcode { get; set; }
        /// <summary>
        /// 错误消息
        /// </summary>
        public string errmsg { get; set; }
        /// <summary>
        /// 是否异常消息
        /// </summary>
        public bool iserr => errcode?.Length > 0 || errmsg?.Length > 0;

        /// <summary>
        /// 返回上级数据
        /// </summary>
        public T Data { get; set; }
    }
}
