using System;
using Xamarin.Forms;

namespace ZendeTix.Core.Util
{
    /// <summary>
    /// Runs the callback every interval on the UI thread until Stop. Stop may be called from the
    /// callback; Start while running does nothing, Start after Stop begins a new loop.
    /// </summary>
    public class Timer
    {
        readonly TimeSpan interval;
        readonly Action callback;
        int loop;
        bool running;

        public Timer(TimeSpan interval, Action callback)
        {
            this.interval = interval;
            this.callback = callback;
        }

        public void Start()
        {
            if (running) return;
            running = true;
            int current = ++loop;
            Device.StartTimer(interval, () =>
            {
                if (!running || current != loop) return false;
                callback();
                return running && current == loop;
            });
        }

        public void Stop()
        {
            running = false;
        }
    }
}
