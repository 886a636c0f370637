// Stand-in for the WeChat OpenSDK Android binding (com.tencent.mm.opensdk): only the members this
// app calls. WeChat is not installed on this host: IsWXAppInstalled and IsWXAppSupportAPI are
// false, SendReq sends nothing (false), and no intent ever carries a WeChat response.
using System;
using Android.Content;

namespace Com.Tencent.MM.Opensdk.Modelbase
{
    public abstract class BaseReq
    {
        public string Transaction { get; set; }
    }

    public abstract class BaseResp
    {
        public int ErrCode { get; set; }
    }
}

namespace Com.Tencent.MM.Opensdk.Modelmsg
{
    public sealed class SendAuth
    {
        public class Req : Modelbase.BaseReq
        {
            public string Scope { get; set; }
            public string State { get; set; }
        }

        public class Resp : Modelbase.BaseResp
        {
            public string Code { get; set; }
            public string State { get; set; }
        }
    }
}

namespace Com.Tencent.MM.Opensdk.Openapi
{
    public interface IWXAPIEventHandler
    {
        void OnReq(Modelbase.BaseReq p0);
        void OnResp(Modelbase.BaseResp p0);
    }

    public interface IWXAPI
    {
        bool RegisterApp(string appId);
        bool IsWXAppInstalled { get; }
        bool IsWXAppSupportAPI { get; }
        bool SendReq(Modelbase.BaseReq req);
        bool HandleIntent(Intent intent, IWXAPIEventHandler handler);
    }

    public static class WXAPIFactory
    {
        /// <summary>
        /// The context, app id and signature flag are all ignored here; the real factory ties the
        /// API it returns to them.
        /// </summary>
        public static IWXAPI CreateWXAPI(Context context, string appId, bool checkSignature) => new NotInstalledApi();

        sealed class NotInstalledApi : IWXAPI
        {
            /// <summary>
            /// Always false here; the real call returns true once WeChat has registered the app id.
            /// </summary>
            public bool RegisterApp(string appId) => false;
            public bool IsWXAppInstalled => false;
            public bool IsWXAppSupportAPI => false;
            public bool SendReq(Modelbase.BaseReq req)
            {
                Console.WriteLine("WeChat: not installed, request " + req?.Transaction + " not sent");
                return false;
            }
            public bool HandleIntent(Intent intent, IWXAPIEventHandler handler) => false;
        }
    }
}
