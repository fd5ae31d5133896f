/*
 * Both overloads link a new token source to the caller's token and start its timer. They then pass
 * the linked token to the operation. Leaving the using block disposes the source, which stops the
 * timer. The Maybe overload turns a timeout into None and logs a warning. The Result overload
 * turns a thrown cancellation into a failure carrying the message, without logging.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using Teltonika.Functional;

namespace UI.Core.Communication.ConnectionManagers
{
    /// <summary>
    /// Runs a link operation with a token that is cancelled after the timeout or with the caller's token
    /// </summary>
    public static class ResultTimeoutExtension
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public static async Task<Maybe<T>> ExecuteWithTimeout<T>(Func<CancellationToken, Task<Maybe<T>>> function, int timeout, string timeoutMessage, CancellationToken cancellationToken)
        {
            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                // The timeout is in milliseconds. -1 waits forever, and any value below -1 makes
                // CancelAfter throw ArgumentOutOfRangeException.
                timeoutSource.CancelAfter(timeout);
                try
                {
                    var result = await function(timeoutSource.Token).ConfigureAwait(false);
                    // An operation that notices the token and returns None instead of throwing is
                    // still logged. This also happens when the caller, not the timer, cancelled. A
                    // None returned before any cancellation is not logged.
                    if (result.HasNoValue && timeoutSource.IsCancellationRequested)
                    {
                        Log.Warn(timeoutMessage);
                    }

                    return result;
                }
                catch (OperationCanceledException)
                {
                    // Any OperationCanceledException lands here, including TaskCanceledException
                    // and cancellation by the caller. It becomes None with the timeout warning.
                    Log.Warn(timeoutMessage);
                    return Maybe<T>.None;
                }
            }
        }

        public static async Task<Result<T>> ExecuteWithTimeout<T>(Func<CancellationToken, Task<Result<T>>> function, int timeout, string timeoutMessage, CancellationToken cancellationToken)
        {
            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                timeoutSource.CancelAfter(timeout);
                try
                {
                    // A failed result that the operation returns after cancellation passes through
                    // unchanged. Only a thrown cancellation is rewritten.
                    return await function(timeoutSource.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // The failure message is the timeout message even when the caller's token
                    // caused the cancellation.
                    return Result.Fail<T>(timeoutMessage);
                }
            }
        }
    }
}
