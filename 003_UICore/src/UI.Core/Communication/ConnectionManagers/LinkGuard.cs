using static System.Threading.Interlocked;
using System;

using SerialPortWrapper;
using UI.Core.Helpers;

namespace UI.Core.Communication.ConnectionManagers
{
    /// <summary>
    /// Link wrapper that after disposing releases semaphore
    /// </summary>
    public sealed class LinkGuard : IDisposable
    {
        /// <summary>
        /// These fields are not readonly because Release clears them atomically.
        /// </summary>
        private AsyncSemaphore _semaphore;
        private ILink _link;

        /// <summary>
        /// Initializes a new instance of the <see cref="LinkGuard"/> class.
        /// </summary>
        /// <param name="semaphore">Async semaphore</param>
        /// <param name="link">Link which will be wrapped</param>
        public LinkGuard(AsyncSemaphore semaphore, ILink link)
        {
            _semaphore = semaphore;
            _link = link;
        }

        /// <summary>
        /// Gets wrapped link
        /// </summary>
        public ILink Link => _link;

        /// <summary>
        /// Finalizes an instance of the <see cref="LinkGuard"/> class
        /// </summary>
        ~LinkGuard()
        {
            // Releases the semaphore if Dispose was never called.
            Release();
        }

        /// <summary>
        /// Releases resources
        /// </summary>
        public void Dispose()
        {
            // Suppressing first stops a later finalizer run. Release would be harmless anyway.
            GC.SuppressFinalize(this);
            Release();
        }

        /// <summary>
        /// Releases resource
        /// </summary>
        private void Release()
        {
            // Exchange makes release happen once. Only the call that receives the non-null
            // semaphore releases it, so repeated Dispose or a finalizer release once. Link is null
            // afterwards.
            Exchange(ref _link, null);
            var semaphore = Exchange(ref _semaphore, null);
            semaphore?.Release();
        }
    }
}
