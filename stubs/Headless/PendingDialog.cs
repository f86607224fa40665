// Stands in for an open dialog window on the device (alert, action sheet, prompt): its text and
// what the next input line does with it.
using System;

namespace Headless
{
    /// <summary>
    /// A dialog waiting for its answer. Answer gets the input line and returns false when the line
    /// is no valid answer (the dialog then stays open).
    /// </summary>
    public sealed class PendingDialog
    {
        public PendingDialog(string text, Func<string, bool> answer)
        {
            Text = text;
            Answer = answer;
        }

        public string Text { get; }

        public Func<string, bool> Answer { get; }

        /// <summary>
        /// True once its text has been printed.
        /// </summary>
        public bool Shown { get; set; }
    }
}
