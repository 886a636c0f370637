/*
 * PayActivity starts a WeChat sign-in request and records the state it expects back, and
 * ActivityStackManager tracks the screens involved so they can be closed together. On creation,
 * PayActivity adds itself to the shared stack, then creates and registers the SDK API object in
 * Constants.wxApi. If the app is installed and supports the API, it sends a SendAuth request and
 * first saves a fresh random state in Constants.wxState. WXEntryActivity later checks the response
 * against that state and calls clearPage to finish every tracked activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;
using Weixin.Helper.Droid;

namespace Pay.Helper.Droid
{

    [Activity(Label = "ActivityStackManager")]
    public class ActivityStackManager
    {
        private const string TAG = "ActivityStackManager";
        /// <summary>
        /// Created once when the type loads. Both activities add themselves to activityStack
        /// directly rather than through push.
        /// </summary>
        public static ActivityStackManager INSTANCE = new ActivityStackManager();


        /// <summary>
        /// Used as a stack: the last element is the top.
        /// </summary>
        public System.Collections.Generic.List<Activity> activityStack;
        /**
	  * the last shown Activity
	  */
        public Activity lastShowActivity = null;

        /**
         * get the number of activities in stack
         * @return
         */
        public int getStackSize()
        {
            return activityStack.Count;
        }

        /**
         * private constructor
         */
        private ActivityStackManager()
        {
            activityStack = new System.Collections.Generic.List<Activity>();
        }


        /**
         * push one Activity to stack
         *
         * @param activity
         */
        public void push(Activity activity)
        {
            // A null activity is silently ignored.
            if (activity != null)
            {
                activityStack.Add(activity);
            }
        }

        public void finishAllViewInTask()
        {
            // The count is captured once, so the loop runs exactly that many times and always
            // takes the current last element. For [A, B], B is finished first, then A, leaving the
            // list empty.
            int size = activityStack.Count;
            Activity f = null;
            for (int i = 0; i < size; i++)
            {
                int lastIndex = activityStack.Count - 1;
                f = activityStack[lastIndex];
                activityStack.RemoveAt(lastIndex);
                if (f != null)
                {
                    f.Finish();
                }
            }
        }


        /**
         * finish and remove all activities
         * if the stack empty ,return;
         */
        public void clearPage()
        {
            // Same pop-and-finish order as finishAllViewInTask. An empty list gives size 0, so the
            // loop does nothing.
            for (int size = activityStack.Count, i = 0; i < size; i++)
            {
                int lastIndex = activityStack.Count - 1;
                var page = activityStack[lastIndex];
                activityStack.RemoveAt(lastIndex);
                if (page != null)
                {
                    page.Finish();
                    // Only clears the local variable; the activity was already removed from the
                    // list above.
                    page = null;
                }
            }
        }


        /**
         * get activity at index in stack
         * @param index
         * @return
         */
        public Activity getActivityByIndex(int index)
        {
            // Index 0 is the first activity added. An index outside 0 to Count-1 throws
            // ArgumentOutOfRangeException.
            return System.Linq.Enumerable.ElementAt(activityStack, index);
        }

        public void stackTrace()
        {
        }

        public void whenCallEndShowLastActivity()
        {
            if (lastShowActivity == null)
                return;

            // Relaunches the activity's own intent flagged to be brought to the front, finishes
            // the current instance, and clears the field so a repeat call returns early.
            Intent i = lastShowActivity.Intent;
            i.AddFlags(ActivityFlags.BroughtToFront);
            lastShowActivity.StartActivity(i);           //直接显示，也不切换界面
            lastShowActivity.Finish();
            lastShowActivity = null;

        }
    }
    [Activity(Label = "PayActivity")]
    public class PayActivity : Activity
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            // Tracked so that clearPage in WXEntryActivity finishes this screen once a response
            // arrives.
            ActivityStackManager.INSTANCE.activityStack.Add(this);
            // Stored statically so WXEntryActivity can pass its intent to the same instance. This
            // must run before WXEntryActivity is created.
            Constants.wxApi = Com.Tencent.MM.Opensdk.Openapi.WXAPIFactory.CreateWXAPI(this, Constants.APP_ID, true);
            Constants.wxApi.RegisterApp(Constants.APP_ID);
            if (Constants.wxApi.IsWXAppInstalled && Constants.wxApi.IsWXAppSupportAPI)
            {
                Com.Tencent.MM.Opensdk.Modelmsg.SendAuth.Req req = new Com.Tencent.MM.Opensdk.Modelmsg.SendAuth.Req();
                req.Transaction = BuildTransaction("webpage");
                req.Scope = "snsapi_userinfo";
                // Saved before sending, because the response is only accepted when its State
                // equals this value.
                Constants.wxState = BuildState();
                req.State = Constants.wxState;
                // The result only controls the log line; a false result takes no other action.
                bool result = Constants.wxApi.SendReq(req);
                if (result)
                {
                    Console.WriteLine("successfully sent message");
                }
            }
            else
            {
                Toast.MakeText(this, "wxApi does not supported!", ToastLength.Long).Show();
            }
        }
        private static String BuildTransaction(String type)
        {
            // A null type yields just the local long time string; otherwise the type is prefixed,
            // e.g. "webpage" followed by the time.
            return (type == null) ? DateTime.Now.ToLongTimeString() : type + DateTime.Now.ToLongTimeString();
        }

        private static String BuildState()
        {
            // BitConverter joins the 16 bytes as hyphen-separated hex pairs. Removing the hyphens
            // leaves a 32-character uppercase hex string.
            byte[] bytes = new byte[16];
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", "");
        }

    }
}
