// Stands in for the Android implementation of Acr.UserDialogs (UserDialogs.Init(activity)): every
// dialog, toast and loading box is shown on the text screen.
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace Headless
{
    /// <summary>
    /// UserDialogs.Instance on this machine. A dialog opened here is answered by the next input
    /// line; a cancellation token given closes it unanswered.
    /// </summary>
    public sealed class TerminalUserDialogs : IUserDialogs
    {
        private readonly Terminal _terminal;
        private readonly object _showLoadingKey = new object();

        public TerminalUserDialogs(Terminal terminal)
        {
            _terminal = terminal;
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            var dialog = _terminal.Alert(title, message, okText, () => { });
            return new Closer(() => _terminal.Close(dialog));
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            var result = new TaskCompletionSource<bool>();
            Watch(_terminal.Alert(title, message, okText, () => result.TrySetResult(true)), result, cancelToken);
            return result.Task;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var result = new TaskCompletionSource<bool>();
            Watch(_terminal.Confirm(title, message, okText, cancelText, answer => result.TrySetResult(answer)), result, cancelToken);
            return result.Task;
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var result = new TaskCompletionSource<string>();
            Watch(_terminal.Choose(title, cancel, destructive, buttons, choice => result.TrySetResult(choice)), result, cancelToken);
            return result.Task;
        }

        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null)
        {
            var result = new TaskCompletionSource<PromptResult>();
            // inputType is ignored and any line is taken as the text, whereas Acr on Android sets
            // the keyboard and input kind from it.
            Watch(_terminal.Prompt(title, message, okText, cancelText, placeholder, null, text => result.TrySetResult(new PromptResult(text != null, text ?? ""))), result, cancelToken);
            return result.Task;
        }

        public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            var result = new TaskCompletionSource<PromptResult>();
            Watch(_terminal.Prompt(config.Title, null, config.OkText, config.CancelText, config.Placeholder, config.Text, text => result.TrySetResult(new PromptResult(text != null, text ?? ""))), result, cancelToken);
            return result.Task;
        }

        public Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null)
        {
            var result = new TaskCompletionSource<DatePromptResult>();
            // The shown date is always today because the config's selected date is never read,
            // unlike Acr, which opens the picker on it.
            Watch(_terminal.PromptDate(config.Title, null, config.MinimumDate, config.MaximumDate, date => result.TrySetResult(new DatePromptResult(date.HasValue, date ?? DateTime.Today))), result, cancelToken);
            return result.Task;
        }

        public Task<TimePromptResult> TimePromptAsync(string title = null, TimeSpan? selectedTime = null, CancellationToken? cancelToken = null)
        {
            var result = new TaskCompletionSource<TimePromptResult>();
            Watch(_terminal.PromptTime(title, selectedTime, time => result.TrySetResult(new TimePromptResult(time.HasValue, time ?? TimeSpan.Zero))), result, cancelToken);
            return result.Task;
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            _terminal.ShowLoading(_showLoadingKey, title);
        }

        public void HideLoading()
        {
            _terminal.HideLoading(_showLoadingKey);
        }

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            // onCancel and cancelText are ignored, so this box has no cancel button; Acr on
            // Android adds one that calls onCancel.
            return new TerminalProgressDialog(_terminal, title, show);
        }

        public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            return new TerminalProgressDialog(_terminal, title, show);
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            _terminal.Toast(title);
            // Disposing does nothing here, where Acr dismisses the toast.
            return new Closer(() => { });
        }

        public IDisposable Toast(ToastConfig config)
        {
            _terminal.Toast(config.Message);
            return new Closer(() => { });
        }

        /// <summary>
        /// A cancelled token closes the dialog and cancels its task, as Acr does.
        /// </summary>
        private void Watch<T>(PendingDialog dialog, TaskCompletionSource<T> result, CancellationToken? cancelToken)
        {
            if (cancelToken.HasValue && cancelToken.Value.CanBeCanceled)
            {
                cancelToken.Value.Register(() =>
                {
                    _terminal.Close(dialog);
                    result.TrySetCanceled();
                });
            }
        }

        /// <summary>
        /// The IDisposable handed back by Alert and Toast.
        /// </summary>
        private sealed class Closer : IDisposable
        {
            private readonly Action _close;

            public Closer(Action close)
            {
                _close = close;
            }

            public void Dispose()
            {
                _close();
            }
        }
    }
}
