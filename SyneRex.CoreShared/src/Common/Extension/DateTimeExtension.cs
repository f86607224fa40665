/*
 * Formats a DateTime as text using AppResources.Culture, either as weekday-month-year plus 24-hour
 * time or as the 24-hour time alone.
 */
using SyneRex.CoreShared.Localisation;
using System;

namespace SyneRex.CoreShared.Common.Extension
{
    public static class DateTimeExtension
    {
        public static string ToReadable(this DateTime dateTime)
        {
            return dateTime.ToString("ddd-MMM-yyyy HH:mm:ss", AppResources.Culture);
        }

        public static string ToTimeString(this DateTime dateTime)
        {
            return dateTime.ToString("HH:mm:ss", AppResources.Culture);
        }
    }
}
