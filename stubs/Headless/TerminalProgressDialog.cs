// Stands in for the Android loading/progress box of Acr.UserDialogs: its title is printed once
// when shown or changed.
using Acr.UserDialogs;

namespace Headless
{
    /// <summary>
    /// While shown the text screen waits (the work it covers is going on).
    /// </summary>
    public sealed class TerminalProgressDialog : IProgressDialog
    {
        private readonly Terminal _terminal;
        private string _title;
        private bool _shown;

        public TerminalProgressDialog(Terminal terminal, string title, bool show)
        {
            _terminal = terminal;
            _title = title;
            if (show)
            {
                Show();
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                if (_shown)
                {
                    _terminal.ShowLoading(this, value);
                }
            }
        }

        public int PercentComplete { get; set; }

        public void Show()
        {
            _shown = true;
            _terminal.ShowLoading(this, _title);
        }

        public void Hide()
        {
            _shown = false;
            _terminal.HideLoading(this);
        }

        public void Dispose()
        {
            Hide();
        }
    }
}
