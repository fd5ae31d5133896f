/*
 * Base view model that runs OnInit and, when HaveInfiniteTask is true, starts one long-running
 * InfiniteScan per init/cleanup cycle, which OnChangeCleanup cancels.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using WPF.Base;

namespace UI.Core.Interfaces
{
    public abstract class ViewModelAbstract<TModel> : ViewModel where TModel : ModelAbstract
    {
        private readonly Logger Log;
        private CancellationTokenSource _cancellationTokenSource;

        protected ViewModelAbstract()
        {
            Log = LogManager.GetCurrentClassLogger();
        }

        public abstract TModel Model { get; set; }

        public virtual bool HaveInfiniteTask => false;

        public virtual Task InfiniteScan(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public virtual void OnInit()
        {
        }

        public virtual void OnCleanup()
        {
        }

        public override async void OnChangedInit()
        {
            OnInit();

            if (HaveInfiniteTask && _cancellationTokenSource == null)
            {
                var cts = new CancellationTokenSource();

                // The compare-and-swap lets only one overlapping init install its token source; a
                // call that loses returns without starting a second scan.
                if (Interlocked.CompareExchange(ref _cancellationTokenSource, cts, null) != null)
                    return;

                try
                {
                    // Exceptions from the scan, including any raised when cleanup cancels it, are
                    // logged instead of escaping this async void method.
                    await InfiniteScan(cts.Token);
                }
                catch (Exception exception)
                {
                    Log.Error(exception, nameof(InfiniteScan));
                }
            }
        }

        public override void OnChangeCleanup()
        {
            // Swapping in null before cancelling lets the next OnChangedInit start a fresh scan.
            Interlocked.Exchange(ref _cancellationTokenSource, null)?.Cancel();
            OnCleanup();
        }
    }
}
