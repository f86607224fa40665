// Stands in for the Android main (UI) thread and its looper: one thread that runs every posted
// action in turn, with itself as SynchronizationContext so awaits made there come back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Headless
{
    /// <summary>
    /// The single UI thread. An exception escaping a posted action (for example one thrown after an
    /// await in an async void handler) is collected in HeadlessForms.Errors instead of ending the
    /// process.
    /// </summary>
    public sealed class UiLoop : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private int _activity;
        private int _running;

        public UiLoop()
        {
            Thread = new Thread(Run)
            {
                IsBackground = true,
                Name = "Headless UI"
            };
            Thread.Start();
        }

        public Thread Thread { get; }

        /// <summary>
        /// Counts the actions posted by app code (timer ticks excluded); the text screen waits
        /// until it stops moving before it prints.
        /// </summary>
        public int Activity => Volatile.Read(ref _activity);

        /// <summary>
        /// True while an action runs or waits in the queue.
        /// </summary>
        public bool IsBusy => Volatile.Read(ref _running) != 0 || _queue.Count > 0;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref _activity);
            _queue.Add(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        /// <summary>
        /// Posts a timer tick or a look of the text screen: it does not count as activity.
        /// </summary>
        internal void PostQuiet(Action action)
        {
            _queue.Add(action);
        }

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                Volatile.Write(ref _running, 1);
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    HeadlessForms.Errors.Enqueue(ex);
                }
                finally
                {
                    Volatile.Write(ref _running, 0);
                }
            }
        }
    }
}
