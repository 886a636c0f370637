// Stand-in for Mono.Android's Android.App (Android cannot run here): only the members this app
// calls, plus what a MainActivity needs. PerformCreate is the host's way to start an activity
// as Android would: it runs OnCreate on the main thread.
using System;

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        static Android.Content.Context context;

        /// <summary>The process's application context (one per process).</summary>
        public static Android.Content.Context Context
        {
            get { return context ?? (context = new Application()); }
        }

        /// <summary>The main thread's context, as on Android.</summary>
        public static System.Threading.SynchronizationContext SynchronizationContext => Android.OS.Looper.MainLooper.SynchronizationContext;
    }

    public class Activity : Android.Content.Context
    {
        public Android.Content.Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }

        public virtual void Finish() { IsFinishing = true; }

        /// <summary>Host entry: Android creating the activity. Runs OnCreate on the main thread and waits.</summary>
        public void PerformCreate(Android.OS.Bundle savedInstanceState)
        {
            if (Intent == null)
                Intent = new Android.Content.Intent();
            Android.OS.Looper.MainLooper.Run(() => OnCreate(savedInstanceState));
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public int Priority { get; set; }
    }
}
