/*
 * Turns scanned text into a boucle value and, for some shapes, a troupeau value. Decode vibrates
 * first and then handles three input shapes. For a URL, it reads the value of the second query
 * parameter. For text with spaces or dots, it splits a leading letters-plus-digits token from the
 * rest. For a single token, it delegates to GetBoucleCorrectFormat. Any exception is posted to the
 * logger resolved from AppContainer, and the outputs fall back to the trimmed input with a null
 * troupeau.
 */
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.DependencyInjection;
using Autofac;
using Melreza.Core.Service.Interface;
using Plugin.Vibrate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Melreza.Core.Service
{
    public class BarcodeBoucleDecoderService : IBarcodeBoucleDecoderService
    {
        public void Decode(string input, out string boucle, out string troupeau)
        {
            try
            {
                // Assigned up front so that branches which never set troupeau still return it as
                // null.
                troupeau = null;
                CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(250));
                if (input.Contains("http://") || input.Contains("https://"))
                {
                    // Takes the value after '=' in the second '&'-separated parameter after '?'. A
                    // URL with fewer parameters throws and ends in the catch.
                    var s = input.Split('?')[1].Split('&').ToList()[1].Split('=')[1].ToString();
                    string country = s.Substring(3);
                    // Drops the third character, so a value such as "AB-12345678" becomes
                    // "AB12345678".
                    s = s.Substring(0, 2) + country;
                    boucle = s;
                }
                else
                {

                    // Dots are turned into spaces so that both act as separators for the split
                    // below.
                    input = input.Replace('.', ' ');
                    if (input.Contains(' '))
                    {
                        string first_part = new string(input.TakeWhile(c => c != ' ').ToArray());
                        string country_iso = new string(first_part.TakeWhile(c => char.IsLetter(c)).ToArray());
                        // Replace removes every occurrence of the letter prefix, not only the
                        // leading one.
                        string rest = country_iso.Length > 0 ? first_part.Replace(country_iso, "") : first_part;
                        if (rest.Length > 8)
                        {
                            // Keeps only the last eight characters. For "AB123456789 12345", rest
                            // "123456789" becomes "23456789" and boucle becomes "AB23456789".
                            rest = new string(rest.Skip(rest.Length - 8).ToArray());
                        }
                        boucle = country_iso + rest;
                        // Takes the text after the first token, skips the spaces, then removes two
                        // characters. In the example above, " 12345" yields "345". Fewer than two
                        // remaining characters throws into the catch.
                        troupeau = new string(input.Replace(first_part, "").SkipWhile(c => c == ' ').ToArray()).Remove(0, 2);
                    }
                    else
                    {
                        boucle = GetBoucleCorrectFormat(input);
                    }
                }
            }
            catch (Exception e)
            {
                AppContainer.Container.Resolve<SyneRex.CoreShared.Logger.IAppCenterEventHandlerService>().PostExceptionAsync(e);
                troupeau = null;
                // If the failure came after the dot replacement, the fallback value has spaces
                // where the dots were.
                boucle = input.Trim();
            }
        }


        /// <summary>
        /// Only letters cause a false result, so an empty string, spaces or punctuation still count
        /// as numbers.
        /// </summary>
        public bool IsOnlyNumber(string input)
        {
            foreach (var x in input)
            {
                if (Char.IsLetter(x))
                {
                    return false;
                }
            }
            return true;
        }

        public string GetBoucleCorrectFormat(string input)
        {
            try
            {
                if (IsOnlyNumber(input))
                {
                    // The first three characters are the key into Constant.CodePaysIsoInt, and the
                    // fourth character is skipped. For "1230ABCDEFGH", key "123" plus serial
                    // "ABCDEFGH" is returned. An unknown key or a short input lands in the catch.
                    string serial = input.Substring(4);
                    var s = Constant.CodePaysIsoInt[input.Substring(0, 3)] + serial;
                    return s;
                }
                else if (input.Length >= 11)
                {
                    string CountryCode = new string(input.TakeWhile(c => Char.IsLetter(c)).ToArray());
                    string serial = input.Replace(CountryCode, "");
                    if (serial.Length > 8)
                    {
                        serial = new string(input.Replace(CountryCode, "").Skip(serial.Length - 8).ToArray());
                    }
                    return CountryCode + serial;
                }
                else
                {
                    return input;
                }
            }
            catch (Exception)
            {
                AppContainer.Container.Resolve<SyneRex.CoreShared.Logger.IAppCenterEventHandlerService>().PostExceptionAsync(new Exception("Code pays ISO numero " + input.Substring(0, 3) + " not found in europe..."));
                return input;
            }

        }

        public bool IsItABoucle(string numero)
        {
            // The pattern is unanchored, so two letters followed by at least eight digits anywhere
            // in the string match, for example "xxAB12345678yy".
            Regex regex = new Regex("([A-Za-z]{2}[\\d]{8,})");
            Match match = regex.Match(numero);
            return match.Success;
        }

        public bool IsItABoucle(string countryCode, string numero)
        {
            // The two parts are joined with no separator before matching.
            return IsItABoucle(countryCode + numero);
        }
    }
}
