// Stand-in for the Acr.UserDialogs package: the dialog settings, results and enums the app uses.
using System;

namespace Acr.UserDialogs
{
    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; }

        public TimeSpan Duration { get; set; }

        public ToastPosition Position { get; set; }
    }

    public class PromptConfig
    {
        public string Title { get; set; }

        public string OkText { get; set; }

        public string CancelText { get; set; }

        public string Placeholder { get; set; }

        public string Text { get; set; }

        public InputType InputType { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }

        public string Text { get; }
    }

    public class DatePromptConfig
    {
        public string Title { get; set; }

        public DateTime? MinimumDate { get; set; }

        public DateTime? MaximumDate { get; set; }

        public iOSPickerStyle iOSPickerStyle { get; set; }
    }

    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate)
        {
            Ok = ok;
            SelectedDate = selectedDate;
        }

        public bool Ok { get; }

        public DateTime SelectedDate { get; }
    }

    public class TimePromptResult
    {
        public TimePromptResult(bool ok, TimeSpan selectedTime)
        {
            Ok = ok;
            SelectedTime = selectedTime;
        }

        public bool Ok { get; }

        public TimeSpan SelectedTime { get; }
    }

    public enum MaskType
    {
        None,
        Clear,
        Black,
        Gradient
    }

    public enum InputType
    {
        Default,
        Name,
        Number,
        DecimalNumber,
        Password
    }

    /// <summary>
    /// Only Bottom here, while the library's ToastPosition also has Top.
    /// </summary>
    public enum ToastPosition
    {
        Bottom
    }

    public enum iOSPickerStyle
    {
        Wheels,
        Inline,
        Compact
    }
}
