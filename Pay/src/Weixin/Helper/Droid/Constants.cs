/*
 * Static values shared by both activities: app id, API object, received code and pending state.
 */
using Com.Tencent.MM.Opensdk.Openapi;

namespace Weixin.Helper.Droid
{
    public class Constants
    {
        public static readonly string APP_ID = "YOUR_WECHAT_APP_ID";
        public static IWXAPI wxApi;

        public static string wxCode;

        public static string wxState;
    }
}
