using System.ComponentModel;
using System.Threading.Tasks;

namespace Melreza.Core.ViewModels
{
    /// <summary>
    /// Wraps a running task so a view can bind to its result: Result stays at its default until
    /// the task succeeds, then PropertyChanged is raised for it.
    /// </summary>
    public sealed class NotifyTaskCompletion<TResult> : INotifyPropertyChanged
    {
        public Task<TResult> Task { get; }

        public TResult Result => Task.Status == TaskStatus.RanToCompletion ? Task.Result : default(TResult);

        public event PropertyChangedEventHandler PropertyChanged;

        public NotifyTaskCompletion(Task<TResult> task)
        {
            Task = task;
            if (!task.IsCompleted)
            {
                _ = WatchTaskAsync(task);
            }
        }

        /// <summary>
        /// A faulted or cancelled task leaves Result at its default.
        /// </summary>
        private async Task WatchTaskAsync(Task<TResult> task)
        {
            try
            {
                await task;
            }
            catch
            {
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Result)));
        }
    }
}
