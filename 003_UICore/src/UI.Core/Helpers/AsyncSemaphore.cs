/*
 * Provides a single-holder async lock in which _state is 0 when free and 1 when held, and callers
 * that cannot take it wait on queued TaskCompletionSource objects. Acquiring first tries a
 * compare-and-swap from 0 to 1. A caller that loses enqueues a waiter and calls Notify, and
 * Release frees the state and then calls Notify too. Notify takes the lock itself and, if a waiter
 * is queued, hands ownership straight to it by completing its task, so _state stays at 1.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace UI.Core.Helpers
{
    public sealed class AsyncSemaphore
    {
        /// <summary>
        /// Waiters are kept in arrival order; cancelled ones stay queued until Notify dequeues and
        /// skips them.
        /// </summary>
        private readonly ConcurrentQueue<TaskCompletionSource<bool>> _waiters = new ConcurrentQueue<TaskCompletionSource<bool>>();
        private int _state;

        public bool TryWait()
        {
            return Interlocked.CompareExchange(ref _state, 1, 0) == 0;
        }


        public Task WaitAsync()
        {
            if (Interlocked.CompareExchange(ref _state, 1, 0) == 0)
                return Completed;

            var waiter = new TaskCompletionSource<bool>();
            _waiters.Enqueue(waiter);
            // Calling Notify here covers a Release that happened between the failed swap and the
            // enqueue; without it the waiter could stay queued while the lock is free.
            Notify();

            return waiter.Task;
        }

        public Task WaitAsync(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return Cancelled;

            if (Interlocked.CompareExchange(ref _state, 1, 0) == 0)
                return Completed;

            var waiter = new TaskCompletionSource<bool>();
            if (cancellationToken.CanBeCanceled)
            {
                var registration = cancellationToken.Register(x => ((TaskCompletionSource<bool>) x).TrySetCanceled(),
                    waiter);
                waiter.Task.ContinueWith(_ => { registration.Dispose(); }, CancellationToken.None);
            }

            _waiters.Enqueue(waiter);
            Notify();

            return waiter.Task;
        }

        public void Release()
        {
            if (Interlocked.CompareExchange(ref _state, 0, 1) != 1)
                Debugger.Break();

            Notify();
        }

        private bool Notify()
        {
            if (Interlocked.CompareExchange(ref _state, 1, 0) != 0)
                return false;

            while (true)
            {
                if (_waiters.TryDequeue(out var waiter))
                {
                    // TrySetResult fails on a cancelled waiter, so the loop moves on to the next
                    // one.
                    if (waiter.TrySetResult(true))
                        break;
                }
                else
                {
                    if (Interlocked.CompareExchange(ref _state, 0, 1) != 1)
                        Debugger.Break();

                    return false;
                }
            }

            return true;
        }

        static AsyncSemaphore()
        {
            Completed = Task.FromResult(true);
            var tcs = new TaskCompletionSource<bool>();
            tcs.SetCanceled();
            Cancelled = tcs.Task;
        }

        private static readonly Task Completed;
        private static readonly Task Cancelled;
    }
}
