// Stands in for the phone's screen and finger as far as dialogs go: the dialog windows, toasts and
// loading overlays print themselves here, and the next input line is the user's answer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Headless
{
    /// <summary>
    /// Input lines and printed output of the text screen. Dialogs opened from any thread wait here
    /// until the text screen hands them an input line; their result is delivered on the UI thread,
    /// as the dialog buttons of the device do.
    /// </summary>
    public sealed class Terminal
    {
        private readonly TextWriter _output;
        private readonly bool _echo;
        private readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
        private readonly object _gate = new object();
        private readonly List<PendingDialog> _dialogs = new List<PendingDialog>();
        private readonly Dictionary<object, string> _loadings = new Dictionary<object, string>();
        private int _changes;

        /// <summary>
        /// echo: print each line taken from the input ("> line"), for a script or a pipe.
        /// </summary>
        public Terminal(TextReader input, TextWriter output, bool echo = true)
        {
            _output = output;
            _echo = echo;
            var reader = new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = input.ReadLine()) != null)
                    {
                        _lines.Add(line);
                    }
                }
                finally
                {
                    _lines.CompleteAdding();
                }
            })
            {
                IsBackground = true,
                Name = "Headless input"
            };
            reader.Start();
        }

        /// <summary>
        /// Moves whenever a dialog opens or closes or a loading text changes.
        /// </summary>
        public int Changes => Volatile.Read(ref _changes);

        /// <summary>
        /// True while a loading overlay (ShowLoading, Loading, Progress) is shown.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                lock (_gate)
                {
                    return _loadings.Count > 0;
                }
            }
        }

        public void WriteLine(string text)
        {
            lock (_gate)
            {
                _output.WriteLine(text);
                _output.Flush();
            }
        }

        /// <summary>
        /// Takes the next input line, waiting at most the given time. Returns false on time-out;
        /// true with a null line at the end of the input.
        /// </summary>
        public bool TryReadLine(int milliseconds, out string line)
        {
            try
            {
                if (!_lines.TryTake(out line, milliseconds))
                {
                    if (!_lines.IsCompleted)
                    {
                        return false;
                    }

                    line = null;
                    return true;
                }
            }
            catch (InvalidOperationException)
            {
                line = null;
                return true;
            }

            if (_echo)
            {
                WriteLine("> " + line);
            }

            return true;
        }

        /// <summary>
        /// Waits for the next input line; null at the end of the input.
        /// </summary>
        public string ReadLine()
        {
            string line;
            TryReadLine(Timeout.Infinite, out line);
            return line;
        }

        /// <summary>
        /// The oldest dialog still open, or null.
        /// </summary>
        public PendingDialog NextDialog()
        {
            lock (_gate)
            {
                return _dialogs.FirstOrDefault();
            }
        }

        public void Open(PendingDialog dialog)
        {
            lock (_gate)
            {
                _dialogs.Add(dialog);
            }

            Interlocked.Increment(ref _changes);
        }

        public void Close(PendingDialog dialog)
        {
            lock (_gate)
            {
                _dialogs.Remove(dialog);
            }

            Interlocked.Increment(ref _changes);
        }

        /// <summary>
        /// Shows (or retitles) the loading overlay known by key and prints its text.
        /// </summary>
        public void ShowLoading(object key, string title)
        {
            lock (_gate)
            {
                string shown;
                if (_loadings.TryGetValue(key, out shown) && shown == (title ?? ""))
                {
                    return;
                }

                _loadings[key] = title ?? "";
            }

            Interlocked.Increment(ref _changes);
            WriteLine("loading: " + title);
        }

        public void HideLoading(object key)
        {
            lock (_gate)
            {
                if (!_loadings.Remove(key))
                {
                    return;
                }
            }

            Interlocked.Increment(ref _changes);
        }

        public void Toast(string message)
        {
            WriteLine("toast: " + message);
        }

        /// <summary>
        /// An alert with one button; done runs when it is answered ("ok", the button text or an
        /// empty line).
        /// </summary>
        public PendingDialog Alert(string title, string message, string okText, Action done)
        {
            var ok = string.IsNullOrEmpty(okText) ? "OK" : okText;
            var dialog = new PendingDialog(Compose("alert", title, message, "(Enter: " + ok + ")"), line =>
            {
                if (line.Trim().Length > 0 && !Is(line, "ok") && !Is(line, ok))
                {
                    return false;
                }

                OnUiThread(done);
                return true;
            });
            Open(dialog);
            return dialog;
        }

        /// <summary>
        /// An alert with two buttons: "y" or the accept text gives true, "n" or the cancel text
        /// false.
        /// </summary>
        public PendingDialog Confirm(string title, string message, string okText, string cancelText, Action<bool> done)
        {
            var ok = string.IsNullOrEmpty(okText) ? "OK" : okText;
            var cancel = string.IsNullOrEmpty(cancelText) ? "Cancel" : cancelText;
            var dialog = new PendingDialog(Compose("alert", title, message, "(y: " + ok + ", n: " + cancel + ")"), line =>
            {
                bool answer;
                if (Is(line, "y") || Is(line, ok))
                {
                    answer = true;
                }
                else if (Is(line, "n") || Is(line, cancel))
                {
                    answer = false;
                }
                else
                {
                    return false;
                }

                OnUiThread(() => done(answer));
                return true;
            });
            Open(dialog);
            return dialog;
        }

        /// <summary>
        /// An action sheet: the buttons, then the destructive and the cancel button, numbered from
        /// 1; answered with a number or a button text. done gets the chosen text.
        /// </summary>
        public PendingDialog Choose(string title, string cancel, string destruction, IEnumerable<string> buttons, Action<string> done)
        {
            var choices = (buttons ?? Enumerable.Empty<string>()).Where(b => b != null).ToList();
            if (!string.IsNullOrEmpty(destruction))
            {
                choices.Add(destruction);
            }

            if (!string.IsNullOrEmpty(cancel))
            {
                choices.Add(cancel);
            }

            var text = new StringBuilder();
            for (var i = 0; i < choices.Count; i++)
            {
                text.AppendLine("  " + (i + 1) + ". " + choices[i]);
            }

            text.Append("(number or text)");
            var dialog = new PendingDialog(Compose("choice", title, null, text.ToString()), line =>
            {
                int number;
                string choice;
                if (int.TryParse(line.Trim(), out number) && number >= 1 && number <= choices.Count)
                {
                    choice = choices[number - 1];
                }
                else
                {
                    choice = choices.FirstOrDefault(c => Is(line, c));
                }

                if (choice == null)
                {
                    return false;
                }

                OnUiThread(() => done(choice));
                return true;
            });
            Open(dialog);
            return dialog;
        }

        /// <summary>
        /// A text prompt: the line is the text; a lone "!" presses cancel (done gets null).
        /// </summary>
        public PendingDialog Prompt(string title, string message, string okText, string cancelText, string placeholder, string initialValue, Action<string> done)
        {
            var hint = "(text" + (string.IsNullOrEmpty(placeholder) ? "" : " - " + placeholder)
                + (string.IsNullOrEmpty(initialValue) ? "" : ", now: " + initialValue)
                + "; Enter: " + (string.IsNullOrEmpty(okText) ? "OK" : okText)
                + "; !: " + (string.IsNullOrEmpty(cancelText) ? "Cancel" : cancelText) + ")";
            var dialog = new PendingDialog(Compose("prompt", title, message, hint), line =>
            {
                var text = line == "!" ? null : line;
                OnUiThread(() => done(text));
                return true;
            });
            Open(dialog);
            return dialog;
        }

        /// <summary>
        /// A date picker dialog: a date yyyy-MM-dd inside the allowed range, Enter keeps the shown
        /// date, "!" cancels (done gets null).
        /// </summary>
        public PendingDialog PromptDate(string title, DateTime? selected, DateTime? minimum, DateTime? maximum, Action<DateTime?> done)
        {
            var shown = (selected ?? DateTime.Today).Date;
            var hint = "(date yyyy-MM-dd"
                + (minimum.HasValue ? ", from " + minimum.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : "")
                + (maximum.HasValue ? ", to " + maximum.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : "")
                + "; Enter: " + shown.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "; !: Cancel)";
            var dialog = new PendingDialog(Compose("date", title, null, hint), line =>
            {
                DateTime? answer;
                if (line == "!")
                {
                    answer = null;
                }
                else if (line.Trim().Length == 0)
                {
                    answer = shown;
                }
                else
                {
                    DateTime date;
                    if (!DateTime.TryParseExact(line.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                        || (minimum.HasValue && date < minimum.Value.Date)
                        || (maximum.HasValue && date > maximum.Value.Date))
                    {
                        return false;
                    }

                    answer = date;
                }

                OnUiThread(() => done(answer));
                return true;
            });
            Open(dialog);
            return dialog;
        }

        /// <summary>
        /// A time picker dialog: a time HH:mm, Enter keeps the shown time, "!" cancels.
        /// </summary>
        public PendingDialog PromptTime(string title, TimeSpan? selected, Action<TimeSpan?> done)
        {
            var shown = selected ?? DateTime.Now.TimeOfDay;
            var hint = "(time HH:mm; Enter: " + shown.ToString(@"hh\:mm", CultureInfo.InvariantCulture) + "; !: Cancel)";
            var dialog = new PendingDialog(Compose("time", title, null, hint), line =>
            {
                TimeSpan? answer;
                if (line == "!")
                {
                    answer = null;
                }
                else if (line.Trim().Length == 0)
                {
                    answer = shown;
                }
                else
                {
                    TimeSpan time;
                    if (!TimeSpan.TryParseExact(line.Trim(), @"h\:mm", CultureInfo.InvariantCulture, out time))
                    {
                        return false;
                    }

                    answer = time;
                }

                OnUiThread(() => done(answer));
                return true;
            });
            Open(dialog);
            return dialog;
        }

        /// <summary>
        /// Page.DisplayAlert.
        /// </summary>
        public void DisplayAlert(AlertArguments arguments)
        {
            if (string.IsNullOrEmpty(arguments.Accept) || string.IsNullOrEmpty(arguments.Cancel))
            {
                Alert(arguments.Title, arguments.Message, arguments.Accept ?? arguments.Cancel, () => arguments.SetResult(!string.IsNullOrEmpty(arguments.Accept)));
            }
            else
            {
                Confirm(arguments.Title, arguments.Message, arguments.Accept, arguments.Cancel, arguments.SetResult);
            }
        }

        /// <summary>
        /// Page.DisplayActionSheet.
        /// </summary>
        public void DisplayActionSheet(ActionSheetArguments arguments)
        {
            Choose(arguments.Title, arguments.Cancel, arguments.Destruction, arguments.Buttons, arguments.SetResult);
        }

        /// <summary>
        /// Page.DisplayPromptAsync.
        /// </summary>
        public void DisplayPrompt(PromptArguments arguments)
        {
            Prompt(arguments.Title, arguments.Message, arguments.Accept, arguments.Cancel, arguments.Placeholder, arguments.InitialValue, text => arguments.SetResult(text));
        }

        private static string Compose(string kind, string title, string message, string hint)
        {
            var text = new StringBuilder();
            text.Append("-- " + kind + " --");
            if (!string.IsNullOrEmpty(title))
            {
                text.Append(" " + title);
            }

            text.AppendLine();
            if (!string.IsNullOrEmpty(message))
            {
                text.AppendLine(message);
            }

            text.Append(hint);
            return text.ToString();
        }

        private static bool Is(string line, string text)
        {
            return string.Equals(line.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private static void OnUiThread(Action action)
        {
            HeadlessForms.Platform.BeginInvokeOnMainThread(action);
        }
    }
}
