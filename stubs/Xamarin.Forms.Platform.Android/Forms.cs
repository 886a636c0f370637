// Stand-in for Xamarin.Forms.Platform.Android (the Forms Android platform; Android cannot run
// here): Forms.Init, FormsAppCompatActivity.LoadApplication and ExportRendererAttribute. Init
// installs the headless platform (HeadlessPlatform.cs); LoadApplication starts the app on it.
using System;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>The activity passed to Init.</summary>
        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }

        /// <summary>Sets Device.PlatformServices/Info to the headless platform and honours [assembly: Dependency/ExportRenderer/ExportEffect] (once).</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
                return;
            HeadlessPlatform.Initialize();
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target, supportedVisuals) { }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>Makes the app current, starts it (SendStart) and shows its MainPage.</summary>
        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Xamarin.Forms.Forms.Init() before LoadApplication.");
            HeadlessPlatform.LoadApplication(this, application);
        }
    }
}
