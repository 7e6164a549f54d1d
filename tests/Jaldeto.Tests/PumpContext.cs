using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Jaldeto.Tests
{
    /// <summary>
    /// A SynchronizationContext whose posted work runs on the test's thread while it waits.
    /// </summary>
    public sealed class PumpContext : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(() => d(state));
        }

        /// <summary>
        /// Runs posted work until done() holds, for at most timeoutMs; false on time-out.
        /// </summary>
        public bool RunUntil(Func<bool> done, int timeoutMs = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    return false;
                Action work;
                if (queue.TryTake(out work, 10))
                    work();
            }
            return true;
        }

        public void RunFor(int ms)
        {
            Stopwatch watch = Stopwatch.StartNew();
            RunUntil(() => watch.ElapsedMilliseconds >= ms, ms + 1000);
        }
    }
}
