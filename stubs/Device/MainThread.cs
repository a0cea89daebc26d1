// Part of the phone stand-in: the phone's one main thread. Work posted to it, user actions and
// the continuations of awaits made on it run there in order, as on a phone. It counts what is
// queued (timer ticks aside) and the async void methods still running, so the host can tell
// when the app is idle.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Lanvenia.Device
{
    public sealed class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<(Action Action, bool Timer)> _queue = new();
        private readonly Thread _thread;
        private readonly Action<Exception> _onError;
        private int _queued;
        private int _operations;

        public MainThread(Action<Exception> onError)
        {
            _onError = onError;
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        /// <summary>
        /// Nothing is queued but timer ticks, and no async void method is still running, unless
        /// the app waits for the user.
        /// </summary>
        public bool IsIdle(bool waitingForUser) => _queued == 0 && (_operations == 0 || waitingForUser);

        public void Enqueue(Action action, bool timer = false)
        {
            if (!timer)
            {
                Interlocked.Increment(ref _queued);
            }
            try
            {
                _queue.Add((action, timer));
            }
            catch (InvalidOperationException)
            {
                // The phone is off: late work, such as an answer that arrives after, is dropped.
            }
        }

        public void Stop() => _queue.CompleteAdding();

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            Enqueue(() =>
            {
                try
                {
                    d(state);
                }
                finally
                {
                    done.Set();
                }
            });
            done.Wait();
        }

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        public override SynchronizationContext CreateCopy() => this;

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (action, timer) in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    _onError(ex);
                }
                finally
                {
                    if (!timer)
                    {
                        Interlocked.Decrement(ref _queued);
                    }
                }
            }
        }
    }
}
