/*
 * Checks network access on a schedule and, when the device has internet, pulls all queued data
 * through IQueueManager and shows a toast with the outcome. StartTimer runs one check at once,
 * then builds the nested Timer, which calls CheckOnlineAsync again after Constant.TimerTime
 * milliseconds and keeps rescheduling itself through Start. The shared _isHitDone flag is false
 * until StartTimer sets it, so no check can pull before StartTimer runs. It is cleared while a
 * pull runs and set again afterwards, so checks made in between do nothing.
 */
using SyneRex.CoreShared.Common.Constant;
using Melreza.Core.BU.Interface;
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Essentials;

namespace Melreza.Core.Service.Sync
{
    public class SynchronizationService : ISynchronizationService
    {
        private IQueueManager _queueManager;
        private bool _isOnline = true;
        private bool _isHitDone = false;
        internal delegate void TimerCallback(Object state);
        public SynchronizationService(IQueueManager queueManager) => _queueManager = queueManager;
        /// <summary>
        /// True only when Xamarin.Essentials reports full internet access; local or constrained
        /// access counts as offline.
        /// </summary>
        public bool CheckOnline() => Connectivity.NetworkAccess == NetworkAccess.Internet ? true : false;
        public async Task StartTimer(){
            _isHitDone = true;
            await CheckOnlineAsync();
            Timer timer = new Timer(async (x) =>
            {
                await CheckOnlineAsync();
            }, null, Constant.TimerTime, -1);
            timer.Start();
        }

        public async Task CheckOnlineAsync()
        {
            if (CheckOnline() && _isHitDone)
            {
                // Cleared before the await so that overlapping checks skip the pull.
                _isHitDone = false;
                try
                {
                    // Success comes only from the boolean returned by PullAll(true); a false
                    // result or an exception marks the app offline.
                    if (await _queueManager.PullAll(true))
                    {
                        _isOnline = true;
                        UserDialogs.Instance.Toast("données mises à jour!");
                    }else
                    {
                        _isOnline = false;
                        UserDialogs.Instance.Toast("Error");
                    }
                    _isHitDone = true;
                }
                catch (Exception)
                {
                    // Restored on failure as well; without this, no later check would ever pull
                    // again.
                    _isHitDone = true;
                    _isOnline = false;
                }
            } 
        }

        /// <summary>
        /// Scheduler built on CancellationTokenSource: each callback is a Task.Delay continuation
        /// tied to this token, so Dispose cancels pending callbacks through Cancel.
        /// </summary>
        internal sealed class Timer : System.Threading.CancellationTokenSource, IDisposable
        {
            private TimerCallback _callback;
            private Object _state;
            private int _dueTime;
            private bool _loop = true;

            internal Timer(TimerCallback callback, Object state, int dueTime, int period)
            {
                _callback = callback;
                _state = state;
                _dueTime = dueTime;
                // The constructor already schedules one callback after dueTime; Start schedules a
                // separate, repeating chain.
                Task.Delay(dueTime, this.Token).ContinueWith(
                    (t, s) =>
                    {
                        var tuple = (Tuple<TimerCallback, Object>)s;
                        tuple.Item1(tuple.Item2);
                    }, Tuple.Create(callback, state),
                    System.Threading.CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted,
                    TaskScheduler.Default);
            }

            public void Start()
            {
                // NotOnCanceled makes a cancelled delay skip the callback and end the chain.
                Task.Delay(_dueTime, this.Token).ContinueWith(
                    (t, s) =>
                    {
                        var tuple = (Tuple<TimerCallback, Object>)s;
                        tuple.Item1(tuple.Item2);
                        // Reschedules once the callback returns, until Stop clears _loop; an async
                        // callback is not awaited, because TimerCallback returns void.
                        if (_loop)
                            this.Start();
                    }, Tuple.Create(_callback, _state),
                    System.Threading.CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted,
                    TaskScheduler.Default);
            }

            /// <summary>
            /// Ends further rescheduling only; a delay already pending still fires unless Dispose
            /// cancels it.
            /// </summary>
            public void Stop()
            {
                _loop = false;
            }

            public new void Dispose()
            {
                this.Cancel();
            }
        }
    }
}
