using Android.App;
using Android.Content;
using Android.Net.Wifi;
using Android.OS;
using Xamarin.Forms.Platform.Android.AppCompat;
using ZendeTix.Droid.Receivers;
using ZendeTix.Shared;

namespace ZendeTix.Droid
{
    [Activity(Label = "ZendeTix", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Forms must be initialised before LoadApplication creates App.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // One action for each of the receiver's three branches.
            var wifiFilter = new IntentFilter(WifiManager.WifiStateChangedAction);
            wifiFilter.AddAction(WifiManager.NetworkStateChangedAction);
            wifiFilter.AddAction(WifiManager.ScanResultsAvailableAction);
            // Every OnCreate, including a recreation of the activity, registers a new receiver
            // instance.
            RegisterReceiver(new WifiBroadcastReceiver(), wifiFilter);

            LoadApplication(new App());
        }
    }
}
