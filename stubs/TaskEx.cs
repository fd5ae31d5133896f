// Stand-in for System.Threading.Tasks.TaskEx from the package Microsoft.Bcl.Async (not served here): on .NET 4.8 the
// same work is done by Task itself, so each member hands over to it.
using System.Threading;

namespace System.Threading.Tasks
{
    public static class TaskEx
    {
        public static Task<TResult> Run<TResult>(Func<TResult> function, CancellationToken cancellationToken) => Task.Run(function, cancellationToken);

        public static Task Delay(int millisecondsDelay, CancellationToken cancellationToken) => Task.Delay(millisecondsDelay, cancellationToken);

        public static Task<TResult> FromResult<TResult>(TResult result) => Task.FromResult(result);
    }
}
