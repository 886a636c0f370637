// Stand-in for Mono.Android's Android.Content (+ .PM, .Res), Android.Database and Android.Provider
// (Android cannot run here): only the members this app calls, plus RegisterReceiver/SendBroadcast
// for a MainActivity. Device behaviour is plain and visible: StartActivity prints and records the
// intent (and creates a managed activity named by SetClass, as Android would); a broadcast goes,
// on the main thread, to every registered receiver whose filter has its action.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string WifiService = "wifi";

        /// <summary>Every intent passed to StartActivity, oldest first (host/test view).</summary>
        public static List<Intent> StartedActivities { get; } = new List<Intent>();

        static readonly List<(BroadcastReceiver receiver, IntentFilter filter, Context context)> receivers = new List<(BroadcastReceiver, IntentFilter, Context)>();

        /// <summary>The system services this host has: "wifi" gives WifiManager.Instance.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            // Any name other than "wifi" gives null in this stub, while Android also hands out its
            // other system services, such as the connectivity or window service.
            return name == WifiService ? Android.Net.Wifi.WifiManager.Instance : null;
        }

        public virtual void StartActivity(Intent intent)
        {
            lock (StartedActivities) StartedActivities.Add(intent);
            Console.WriteLine("StartActivity: " + intent);
            var type = intent.Component?.ManagedType;
            if (type != null && typeof(Android.App.Activity).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var activity = (Android.App.Activity)Activator.CreateInstance(type);
                activity.Intent = intent;
                Android.OS.Looper.MainLooper.Post(() => activity.PerformCreate(null));
            }
        }

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        /// <summary>The screen this host stands for: 360 x 640 dp at 160 dpi.</summary>
        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();

        public string PackageName => "zendetix.zendetix";

        public Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers) receivers.Add((receiver, filter, this));
            // The result is always null here, while Android returns the last sticky broadcast that
            // matches the filter when there is one.
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            // Removing a receiver that was never registered does nothing here, whereas Android
            // throws IllegalArgumentException.
            lock (receivers) receivers.RemoveAll(r => r.receiver == receiver);
        }

        /// <summary>Delivers the intent, on the main thread, to each registered receiver whose filter has its action.</summary>
        public void SendBroadcast(Intent intent)
        {
            List<(BroadcastReceiver receiver, IntentFilter filter, Context context)> targets;
            // Receivers are matched on the action alone, while Android's filter matching also
            // checks the intent's categories, data and type.
            lock (receivers) targets = receivers.Where(r => r.filter.HasAction(intent.Action)).ToList();
            foreach (var t in targets)
                Android.OS.Looper.MainLooper.Post(() => t.receiver.OnReceive(t.context, intent));
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();
        public IntentFilter() { }
        public IntentFilter(string action) { AddAction(action); }
        public void AddAction(string action) { actions.Add(action); }
        public bool HasAction(string action) => actions.Contains(action);
    }

    [Flags]
    public enum ActivityFlags
    {
        BroughtToFront = 0x00400000,
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(string action) { Action = action; }

        public string Action { get; set; }
        public ActivityFlags Flags { get; private set; }
        public ComponentName Component { get; private set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetComponent(ComponentName component) { Component = component; return this; }
        /// <summary>
        /// The component's package is the type's assembly name and packageContext is ignored,
        /// whereas Android takes the package name from packageContext.
        /// </summary>
        public Intent SetClass(Context packageContext, Type type) { Component = new ComponentName(type); return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent PutExtra(string name, int value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, Java.Lang.Object value) { extras[name] = value; return this; }

        public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        public Java.Lang.Object GetParcelableExtra(string name) => extras.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Component != null) parts.Add("cmp=" + Component.PackageName + "/" + Component.ClassName);
            if (Flags != 0) parts.Add("flg=" + Flags);
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        internal ComponentName(Type type) { PackageName = type.Assembly.GetName().Name; ClassName = type.FullName; ManagedType = type; }
        public string PackageName { get; }
        public string ClassName { get; }
        internal Type ManagedType { get; }
    }

    /// <summary>No content provider exists on this host: every query finds nothing (null).</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    /// <summary>The installed app's version: 1.0, build 1.</summary>
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// The package name and flags are ignored and a fixed version comes back, whereas Android
        /// throws NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) => new PackageInfo { VersionName = "1.0", VersionCode = 1 };
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics
        {
            WidthPixels = 360, HeightPixels = 640, Xdpi = 160, Ydpi = 160, Density = 1,
        };
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        void Close();
    }
}

namespace Android.Provider
{
    public sealed class MediaStore
    {
        public sealed class Images
        {
            public static class ImageColumns
            {
                public const string Data = "_data";
            }
        }
    }
}
