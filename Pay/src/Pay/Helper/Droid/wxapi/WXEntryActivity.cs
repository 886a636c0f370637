/*
 * Receives sign-in callbacks from the SDK. When started, it adds itself to the shared stack and
 * passes its intent to the API object created by PayActivity, naming itself as the handler. OnResp
 * stores the code only if the response carries one and its state matches the pending one. Either
 * way, it finishes every tracked screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Weixin.Helper.Droid;

namespace Pay.Helper.Droid.wxapi
{
    [Activity(Name = "zendetix.zendetix.wxapi.WXEntryActivity", LaunchMode = LaunchMode.SingleTop, Exported = true)]
    public class WXEntryActivity : Activity, Com.Tencent.MM.Opensdk.Openapi.IWXAPIEventHandler
    {

        protected override void OnCreate(Bundle savedInstanceState)
        {

            // Added before handling the intent so that clearPage in OnResp also finishes this
            // activity.
            ActivityStackManager.INSTANCE.activityStack.Add(this);

            base.OnCreate(savedInstanceState);

            Constants.wxApi.HandleIntent(Intent, this);
        }

        public void OnReq(Com.Tencent.MM.Opensdk.Modelbase.BaseReq p0)
        {
        }

        public void OnResp(Com.Tencent.MM.Opensdk.Modelbase.BaseResp p0)
        {

            // Responses of any other type become null here and fall through to the else branch.
            Com.Tencent.MM.Opensdk.Modelmsg.SendAuth.Resp r = p0 as Com.Tencent.MM.Opensdk.Modelmsg.SendAuth.Resp;
            if (r != null && r.Code != null
                && Constants.wxState != null && r.State == Constants.wxState)
            {
                // Clearing the state makes a later response carrying the same state fail the
                // check.
                Constants.wxState = null;
                Constants.wxCode = r.Code;         //获取出来单点登陆因子[票据]
                ActivityStackManager.INSTANCE.clearPage();
            }
            else
            {
                // A cancelled or refused sign-in also closes both helper screens.
                ActivityStackManager.INSTANCE.clearPage();
            }

        }
    }
}
