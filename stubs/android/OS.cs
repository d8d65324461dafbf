// Stand-in for Android's main looper and handlers (Mono.Android: Android.OS). The main looper is
// a queue of work that the host's UI thread runs with Looper.Loop until Quit.
using System;
using System.Collections.Concurrent;

namespace Android.OS
{
    public class Bundle
    {
    }

    public sealed class Looper
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private volatile bool quitting;

        public static Looper MainLooper { get; } = new Looper();

        /// <summary>Drops work left from an earlier run, so a new run starts with an empty queue.</summary>
        public static void PrepareMainLooper()
        {
            while (MainLooper.queue.TryTake(out _))
            {
            }
            MainLooper.quitting = false;
        }

        /// <summary>Runs the main looper's work on the calling thread until Quit.</summary>
        public static void Loop()
        {
            while (!MainLooper.quitting)
            {
                MainLooper.queue.Take()?.Invoke();
            }
        }

        /// <summary>Work still queued is not run.</summary>
        public void Quit()
        {
            quitting = true;
            queue.Add(null);
        }

        internal void Post(Action action)
        {
            queue.Add(action);
        }
    }

    public class Handler
    {
        private readonly Looper looper;

        public Handler(Looper looper)
        {
            this.looper = looper;
        }

        public bool Post(Action action)
        {
            looper.Post(action);
            return true;
        }
    }
}
