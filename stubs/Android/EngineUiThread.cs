// Stand-in for Android's main looper: one UI thread running a queue, with its own SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Diagnostics;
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
        public static SynchronizationContext Context => context;
        public static bool IsCurrent => Thread.CurrentThread == thread;

        public static void Post(Action a)
        {
            lock (queue) { queue.Enqueue(a); lastWork = Stopwatch.GetTimestamp(); Monitor.PulseAll(queue); }
        }

        // Runs a on the UI thread and waits for it; its exception is rethrown here.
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

        // Pool threads at work now (the caller's own excepted): the app's worker tasks, e.g. a splash's login check.
        static int PoolBusy()
        {
            ThreadPool.GetMaxThreads(out int max, out _);
            ThreadPool.GetAvailableThreads(out int free, out _);
            return max - free - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
        }

        // Waits until the queue is empty, no async void handler or pool work is pending and nothing was posted for SettleMs.
        public static void RunUntilIdle()
        {
            if (IsCurrent) throw new InvalidOperationException("RunUntilIdle is called from outside the UI thread");
            var start = Stopwatch.GetTimestamp();
            lock (queue)
                while (Stopwatch.GetElapsedTime(start).TotalMilliseconds < MaxWaitMs)
                {
                    bool idle = queue.Count == 0 && !busy && Volatile.Read(ref asyncOps) == 0 && ThreadPool.PendingWorkItemCount == 0 && PoolBusy() <= 0;
                    if (idle && Stopwatch.GetElapsedTime(lastWork).TotalMilliseconds >= SettleMs) return;
                    if (!idle) lastWork = Stopwatch.GetTimestamp();
                    Monitor.Wait(queue, 20);
                }
        }

        static void Run()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Inputs.InApp.Value = true;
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
