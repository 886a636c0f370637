// Stand-in for Mono.Android's Android.OS (Android cannot run here): Bundle, and the main (UI)
// thread. Android runs activities, broadcasts and Forms' main-thread work on one looper thread;
// here that is one dedicated thread with a SynchronizationContext, so awaits started on it
// continue on it. Post/Run/Invoke/WaitForIdle are the host's way in (not Android members).
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public sealed class Looper
    {
        public static Looper MainLooper { get; } = new Looper();

        readonly Queue<Action> queue = new Queue<Action>();
        readonly object gate = new object();
        readonly Thread thread;
        int pending; // queued plus running

        Looper()
        {
            SynchronizationContext = new LooperSynchronizationContext(this);
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        /// <summary>Runs on the main thread and makes awaits resume there.</summary>
        public SynchronizationContext SynchronizationContext { get; }

        public Thread Thread => thread;
        public bool IsCurrentThread => Thread.CurrentThread == thread;

        /// <summary>Exceptions that escaped work posted to the main thread (on a phone the app would crash).</summary>
        public List<Exception> UnhandledExceptions { get; } = new List<Exception>();
        public event Action<Exception> UnhandledException;

        /// <summary>Queues the action on the main thread and returns at once.</summary>
        public void Post(Action action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            lock (gate)
            {
                queue.Enqueue(action);
                pending++;
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the action on the main thread and waits for it; its exception is rethrown here.</summary>
        public void Run(Action action) => Run<object>(() => { action(); return null; });

        public T Run<T>(Func<T> func)
        {
            if (IsCurrentThread)
                return func();
            T result = default(T);
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
            return result;
        }

        /// <summary>Starts the async work on the main thread and waits until its task ends (awaits inside continue on the main thread).</summary>
        public void Invoke(Func<Task> func) => Invoke<object>(async () => { await func(); return null; });

        public T Invoke<T>(Func<Task<T>> func)
        {
            if (IsCurrentThread)
                throw new InvalidOperationException("Invoke would wait for the main thread on the main thread; await the task instead.");
            return Run(func).GetAwaiter().GetResult();
        }

        /// <summary>Waits until nothing is queued or running on the main thread. Pending timers and I/O not yet posted do not count.</summary>
        public bool WaitForIdle(TimeSpan timeout)
        {
            if (IsCurrentThread)
                throw new InvalidOperationException("WaitForIdle cannot be called on the main thread.");
            var end = DateTime.UtcNow + timeout;
            lock (gate)
            {
                while (pending > 0)
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(gate, left))
                        return pending == 0;
                }
                return true;
            }
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
            while (true)
            {
                Action next;
                lock (gate)
                {
                    while (queue.Count == 0)
                        Monitor.Wait(gate);
                    next = queue.Dequeue();
                }
                try
                {
                    next();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Unhandled exception on the main thread: " + ex);
                    lock (UnhandledExceptions) UnhandledExceptions.Add(ex);
                    UnhandledException?.Invoke(ex);
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
                    lock (gate)
                    {
                        pending--;
                        Monitor.PulseAll(gate);
                    }
                }
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;
            public LooperSynchronizationContext(Looper looper) { this.looper = looper; }
            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => looper.Run(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
