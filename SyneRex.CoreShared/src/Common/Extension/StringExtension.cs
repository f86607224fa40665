using System;

namespace SyneRex.CoreShared.Common.Extension
{
    /// <summary>
    /// String extensions
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// Split a string input within the specified <paramref name="separator"/>
        /// </summary>
        /// <param name="input"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static string[] SplitWithSeparator(this string input, string separator = " + ")
        {
            // Empty pieces are dropped, so the separator doubled or at either end adds no empty
            // strings. A null input throws NullReferenceException.
            return input.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Determines whether the specified string is an email.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>
        ///   <c>true</c> if the specified input is an email; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAnEmail(this string input)
        {
            try
            {
                // A missing '@' makes value[1] throw, and a null input throws. Both are caught and
                // return false.
                var value = input.Split('@');
                string[] value2 = value[1].Split('.');
                return value.Length == 2 && !string.IsNullOrWhiteSpace(value[0]) && value2.Length >= 2 && !string.IsNullOrWhiteSpace(value2[value2.Length - 1]);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }


}
