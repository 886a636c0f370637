using ZendeTix.Core.Config;

namespace ZendeTix.Shared.Model
{
    /// <summary>
    /// Non generic response whose iserr is read from the payload instead of being computed from the
    /// error fields.
    /// </summary>
    public class reApiRespModelOfBoolean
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
        public bool iserr { get; set; }

        /// <summary>
        /// 返回上级数据
        /// </summary>
        public bool data { get; set; }
    }
}
