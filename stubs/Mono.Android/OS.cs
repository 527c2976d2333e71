// Stand-in for Android.OS (Mono.Android is not served here): the main thread's message loop,
// Handler and Bundle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Bundle
    {
    }

    /// <summary>
    /// A thread's message queue: actions run in the order of their due time, one at a time.
    /// </summary>
    public sealed class Looper
    {
        [ThreadStatic] static Looper current;
        static readonly Stopwatch clock = Stopwatch.StartNew();

        readonly object gate = new object();
        readonly SortedDictionary<(long, long), Action> queue = new SortedDictionary<(long, long), Action>();
        long seq;

        public static Looper MainLooper { get; private set; }
        public Thread Thread { get; private set; }

        /// <summary>
        /// Makes the calling thread the main thread.
        /// </summary>
        public static void PrepareMainLooper()
        {
            current = new Looper { Thread = Thread.CurrentThread };
            MainLooper = current;
            SynchronizationContext.SetSynchronizationContext(new LooperContext(current));
        }

        /// <summary>
        /// Runs the calling thread's queue. An exception that reaches the loop ends it, as an
        /// uncaught exception ends an app.
        /// </summary>
        public static void Loop()
        {
            var l = current;
            while (true)
            {
                Action a;
                lock (l.gate)
                {
                    while (true)
                    {
                        long now = clock.ElapsedMilliseconds;
                        if (l.queue.Count > 0)
                        {
                            var first = FirstKey(l.queue);
                            if (first.Item1 <= now)
                            {
                                a = l.queue[first];
                                l.queue.Remove(first);
                                break;
                            }
                            Monitor.Wait(l.gate, (int)Math.Min(first.Item1 - now, 1000));
                        }
                        else Monitor.Wait(l.gate, 1000);
                    }
                }
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("FATAL EXCEPTION: main\n" + e);
                    Crash = e;
                    return;
                }
            }
        }

        /// <summary>
        /// The exception that ended the main loop, if one did.
        /// </summary>
        public static Exception Crash { get; private set; }

        static (long, long) FirstKey(SortedDictionary<(long, long), Action> q)
        {
            foreach (var k in q.Keys) return k;
            return default;
        }

        internal void Enqueue(Action a, long delayMillis)
        {
            lock (gate)
            {
                queue.Add((clock.ElapsedMilliseconds + Math.Max(0, delayMillis), seq++), a);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Posts to the main thread.
        /// </summary>
        internal static void Post(Action a) => MainLooper.Enqueue(a, 0);
    }

    public class Handler
    {
        readonly Looper looper;

        public Handler(Looper looper)
        {
            this.looper = looper;
        }

        public bool Post(Action action)
        {
            looper.Enqueue(action, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            looper.Enqueue(action, delayMillis);
            return true;
        }
    }

    /// <summary>
    /// Continuations of code awaited on the main thread come back to the main thread.
    /// </summary>
    sealed class LooperContext : SynchronizationContext
    {
        readonly Looper looper;

        public LooperContext(Looper looper)
        {
            this.looper = looper;
        }

        public override void Post(SendOrPostCallback d, object state) => looper.Enqueue(() => d(state), 0);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == looper.Thread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                looper.Enqueue(() => { try { d(state); } finally { done.Set(); } }, 0);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
