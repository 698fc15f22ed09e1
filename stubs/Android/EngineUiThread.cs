// Stand-in for Android's main looper: one UI thread running a queue, with its own SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
namespace AndroidStandIn
{
    public static class UiThread
    {
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly Thread thread;
        static readonly Loop context = new Loop();
        static bool busy;
        static int asyncOps;
        static long lastWork = Stopwatch.GetTimestamp();
        public static int SettleMs = 250, MaxWaitMs = 60000;

        static UiThread()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }
        public static bool IsCurrent => Thread.CurrentThread == thread;

        public static void Post(Action a)
        {
            lock (queue) { queue.Enqueue(a); lastWork = Stopwatch.GetTimestamp(); Monitor.PulseAll(queue); }
        }

        // Runs f on the UI thread and waits for it; its exception is rethrown here.
        public static T Invoke<T>(Func<T> f)
        {
            if (IsCurrent) return f();
            T result = default; ExceptionDispatchInfo error = null;
            using var done = new ManualResetEventSlim();
            Post(() => { try { result = f(); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); } finally { done.Set(); } });
            done.Wait();
            error?.Throw();
            return result;
        }
        public static void Invoke(Action a) => Invoke<object>(() => { a(); return null; });

        // True on the UI thread and on all work it starts (tasks, threads, timers): the app's own code.
        internal static readonly AsyncLocal<bool> InApp = new AsyncLocal<bool>(a => { lock (working) if (a.CurrentValue) working.Add(Thread.CurrentThread); else working.Remove(Thread.CurrentThread); });
        static readonly HashSet<Thread> working = new HashSet<Thread>();
        // Other threads running the app's code now, e.g. a splash's login check on a worker.
        static int AppWorkers() { lock (working) { working.RemoveWhere(t => !t.IsAlive); return working.Count(t => t != thread && t != Thread.CurrentThread); } }

        // Waits until the queue is empty, no async void handler or app worker is pending and nothing was posted for SettleMs.
        public static void RunUntilIdle()
        {
            if (IsCurrent) throw new InvalidOperationException("RunUntilIdle must be called from outside the UI thread");
            var start = Stopwatch.GetTimestamp();
            lock (queue)
                while (Stopwatch.GetElapsedTime(start).TotalMilliseconds < MaxWaitMs)
                {
                    bool idle = queue.Count == 0 && !busy && Volatile.Read(ref asyncOps) == 0 && ThreadPool.PendingWorkItemCount == 0 && AppWorkers() == 0;
                    if (idle && Stopwatch.GetElapsedTime(lastWork).TotalMilliseconds >= SettleMs) return;
                    if (!idle) lastWork = Stopwatch.GetTimestamp();
                    Monitor.Wait(queue, 20);
                }
        }

        static void Run()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            InApp.Value = true;
            while (true)
            {
                Action a;
                lock (queue)
                {
                    while (queue.Count == 0) Monitor.Wait(queue);
                    a = queue.Dequeue();
                    busy = true;
                }
                try { a(); }
                catch (Exception e) { DeviceState.Crash(e); }
                finally { lock (queue) { busy = false; lastWork = Stopwatch.GetTimestamp(); Monitor.PulseAll(queue); } }
            }
        }

        sealed class Loop : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref asyncOps);
            public override void OperationCompleted() { Interlocked.Decrement(ref asyncOps); lock (queue) lastWork = Stopwatch.GetTimestamp(); }
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
