/*
 * Validates identifiers made of a two-letter country code followed by a body, and separately pulls
 * a check digit out of some of them. checkDigit upper-cases the code, rejects any body that is not
 * all digits, and hands the body to one private routine per country or country pair. Some routines
 * recompute a weighted check digit and compare it with the stored one, while others only test the
 * body's length. getIdFromString runs apart from checkDigit and packs the code, the body and the
 * extracted digit into a melrezaManuel. Every method is static with no shared state, and failures
 * end as false or null rather than exceptions.
 */
using System;
using System.Linq;

namespace SyneRex.CoreShared.Common
{
    public static class VerifCheckDigit
    {                
        /// <summary>
        /// Returns null for a null or empty id, and also whenever a step throws. That covers an id
        /// shorter than two characters, an AT body shorter than seven characters, an empty BE, LU,
        /// PT, CY or DE body, and a non-digit in the chosen position. For codes outside the switch
        /// the check code stays 0 and the body is kept whole. The code is upper-cased before it is
        /// joined back, so "at123456789" comes back as "AT12345689" with check 7.
        /// </summary>
        public static melrezaManuel getIdFromString(string id)
        {
            try
            {
                if (!string.IsNullOrEmpty(id))
                {
                    string countryCode = id.Substring(0, 2).ToUpper();
                    string fullIDCode = id.Substring(2);
                    int checkCode = 0;

                    switch (countryCode.ToUpper())
                    {
                        case "AT":
                            // Reads the check digit at index 6 of the original body.
                            checkCode = int.Parse(fullIDCode[6].ToString());
                            // Cuts out the character at body index 6 and joins the rest. For
                            // "AT123456789" the body "123456789" becomes "12345689". The
                            // shortened body is one character shorter than the original.
                            fullIDCode = fullIDCode.Substring(0, 6) + fullIDCode.Substring(7);
                            break;
                        case "BE":
                        case "LU":
                            // Takes the first body character as the check digit, then drops it
                            // from the body.
                            checkCode = int.Parse(fullIDCode[0].ToString());
                            fullIDCode = fullIDCode.Substring(1);
                            break;
                        // PT and CY read the first body character as the check code but, unlike BE
                        // and LU, leave it in the body.
                        case "PT":
                        case "CY":
                            checkCode = int.Parse(fullIDCode[0].ToString());
                            break;
                        // DE takes the last body character and keeps the body whole, so
                        // "DE123456789" yields check 9 and "DE123456789".
                        case "DE":
                            checkCode = int.Parse(fullIDCode[fullIDCode.Length - 1].ToString());
                            break;
                    }

                    return new melrezaManuel(countryCode + fullIDCode, checkCode);
                }

                return null;
            }
            catch (Exception )
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true only when the id is non-empty, its body after the first two characters is
        /// all digits, the upper-cased code is listed below, and that country's routine accepts the
        /// body; any exception becomes false. An id of exactly two characters leaves an empty body,
        /// which passes the digit test because All is true on an empty sequence, and is then
        /// refused by the length check that every routine makes.
        /// </summary>
        public static bool checkDigit(string id)
        {
            try
            {
                if (!string.IsNullOrEmpty(id))
                {
                    string countryCode = id.Substring(0, 2);
                    string fullIDCode = id.Substring(2);

                    // Screening the body here is what makes the length-only routines, such as
                    // France or Denmark, reject letters.
                    if (!fullIDCode.ToCharArray().All(char.IsDigit))
                    {
                        return false;
                    }

                    switch (countryCode.ToUpper())
                    {
                        case "AT":
                            return checkForAustria(fullIDCode);
                        case "BE":
                        case "LU":
                            return checkForBelgiumOrLuxembourg(fullIDCode);
                        case "LT":
                        case "BG":
                            return checkForLithuaniaOrBulgaria(fullIDCode);
                        case "PT":
                        case "CY":
                            return checkForCyprusOrPortugal(fullIDCode);
                        case "SK":
                        case "CZ":
                            return checkForCzechRepublicOrSlovakia(fullIDCode);
                        case "DE":
                            return checkForGermany(fullIDCode);
                        case "DK":
                            return checkForDenmark(fullIDCode);
                        case "EE":
                            return checkForEstonia(fullIDCode);
                        case "IT":
                        case "LV":
                        case "EL":
                            return checkForItalyOrLatviaOrGreece(fullIDCode);
                        case "ES":
                            return checkForSpain(fullIDCode);
                        case "FI":
                            return checkForFinland(fullIDCode);
                        case "FR":
                            return checkForFrance(fullIDCode);
                        case "HU":
                            return checkForHungary(fullIDCode);
                        case "IE":
                            return checkForIreland(fullIDCode);
                        case "SI":
                        case "MT":
                            return checkForMaltaOrSlovenia(fullIDCode);
                        case "NL":
                            return checkForHolland(fullIDCode);
                        case "PL":
                            return checkForPoland(fullIDCode);
                        case "RO":
                            return checkForRomania(fullIDCode);
                        case "SE":
                            return checkForSweden(fullIDCode);
                        case "UK":
                            return checkForUnitedKingdom(fullIDCode);
                    }

                    // Country codes not listed in the switch end here as false.
                    return false;
                }
                return false;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Expects a nine-digit body whose digit at index 6 is the check digit. Indices 0 to 5 get
        /// weights 2,1,2,1,2,1 and indices 7 and 8 get 2,1, with the products added whole. The sum
        /// modulo 9 is the expected digit. For "123456789" the sum is 2+2+6+4+10+6+16+9 = 55, 55 %
        /// 9 = 1, and index 6 holds 7, so the body fails.
        /// </summary>
        private static bool checkForAustria(string id)
        {
            if (id.Length != 9)
            {
                return false;
            }

            char[] tags = id.ToCharArray();
            int check = 0;

            try
            {
                check += int.Parse((tags[0]).ToString()) * 2;
                check += int.Parse((tags[1]).ToString());
                check += int.Parse((tags[2]).ToString()) * 2;
                check += int.Parse((tags[3]).ToString());
                check += int.Parse((tags[4]).ToString()) * 2;
                check += int.Parse((tags[5]).ToString());
                check += int.Parse((tags[7]).ToString()) * 2;
                check += int.Parse((tags[8]).ToString());

                // Because a remainder of 0 becomes 9, the expected digit is always 1 to 9 and a
                // stored 0 never matches.
                check = check % 9;
                if (check == 0)
                {
                    check = 9;
                }

                if (tags[6].ToString().Equals(check.ToString()))
                {
                    return true;
                }

                return false;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Expects nine digits with the check digit first. Indices 1 to 8 get weights
        /// 3,2,7,6,5,4,3,2, and the expected digit is the absolute difference between the sum
        /// modulo 11 and 9. Remainders 0 through 9 map to 9 through 0, and remainder 10 maps to 1.
        /// For "012345678" the sum is 138, 138 % 11 = 6, |6 - 9| = 3, and the leading 0 fails to
        /// match.
        /// </summary>
        private static bool checkForBelgiumOrLuxembourg(string id)
        {
            if (id.Length != 9)
            {
                return false;
            }

            char[] tags = id.ToCharArray();
            int check = 0;

            try
            {
                check += int.Parse((tags[1]).ToString()) * 3;
                check += int.Parse((tags[2]).ToString()) * 2;
                check += int.Parse((tags[3]).ToString()) * 7;
                check += int.Parse((tags[4]).ToString()) * 6;
                check += int.Parse((tags[5]).ToString()) * 5;
                check += int.Parse((tags[6]).ToString()) * 4;
                check += int.Parse((tags[7]).ToString()) * 3;
                check += int.Parse((tags[8]).ToString()) * 2;

                if (Math.Abs(check % 11 - 9).ToString().Equals(tags[0].ToString()))
                {
                    return true;
                }

                return false;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Only the length is tested: an 8- or 9-digit body passes with no check digit computed.
        /// </summary>
        private static bool checkForCyprusOrPortugal(string id)
        {
            if (id.Length == 8 || id.Length == 9)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts any nine-digit body; no weighting is done.
        /// </summary>
        private static bool checkForCzechRepublicOrSlovakia(string id)
        {
            if (id.Length == 9)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A ten-digit body passes on length alone, and any length other than 10 or 11 fails. For
        /// eleven digits "27600" is put in front, giving 16 characters. Positions 0 to 14 are
        /// weighted 3,1 alternately, and the expected digit at position 15, the body's last digit,
        /// is 10 minus the sum modulo 10, with 10 folded to 0.
        /// </summary>
        private static bool checkForGermany(string id)
        {
            if (id.Length == 10)
            {
                return true;
            }
            else if (id.Length != 11)
            {
                return false;
            }

            // The prefix alone adds 2*3 + 7 + 6*3 + 0 + 0*3 = 31, and because it has odd length
            // the body's own digits are weighted 1,3,1,3 starting at body index 0.
            char[] tags = ("27600" + id).ToCharArray();
            int check = 0;

            try
            {
                for (int i = 0; i < 15; i++)
                {
                    if (i % 2 == 0)
                    {
                        check += int.Parse((tags[i]).ToString()) * 3;
                    }
                    else
                    {
                        check += int.Parse((tags[i]).ToString());
                    }
                }

                check = 10 - (check % 10);
                if (check == 10)
                {
                    check = 0;
                }

                if (tags[15].ToString().Equals(check.ToString()))
                {
                    return true;
                }

                return false;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts any eleven-digit body; only the length is checked.
        /// </summary>
        private static bool checkForDenmark(string id)
        {
            if (id.Length == 11)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Expects ten digits. Indices 0 to 8 are weighted 3,1 alternately starting with 3, and the
        /// sum modulo 9, with 0 turned into 9, must equal the last digit, so a final 0 never
        /// matches. For "1234567891" the sum is 95, 95 % 9 = 5, and the last digit 1 fails.
        /// </summary>
        private static bool checkForEstonia(string id)
        {
            if (id.Length != 10)
            {
                return false;
            }

            char[] tags = id.ToCharArray();
            int check = 0;

            try
            {
                for (int i = 0; i < 9; i++)
                {
                    if (i % 2 == 0)
                    {
                        check += int.Parse((tags[i]).ToString()) * 3;
                    }
                    else
                    {
                        check += int.Parse((tags[i]).ToString());
                    }
                }

                check = check % 9;
                if (check == 0)
                {
                    check = 9;
                }

                if (tags[9].ToString().Equals(check.ToString()))
                {
                    return true;
                }

                return false;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// The check digit is the first character here. Once the body is eleven characters, index i
        /// from 1 to 9 is weighted by i, index 10 is added with weight 1, and the sum modulo 10
        /// must equal index 0. For "12345678901" the weighted part is 240, plus the final 1 gives
        /// 241, and 241 % 10 = 1 matches the leading 1.
        /// </summary>
        private static bool checkForSpain(string id)
        {
            //Normally has 11 characters - if 12 and starts with '0', then remove it
            if (id.Length == 11 || (id.Length == 12 && id[0] == '0'))
            {
                char[] tags = id.ToCharArray();
                if (id.Length == 12)
                {
                    // Dropping the zero makes tags eleven characters long, so the same indices
                    // serve both accepted lengths.
                    tags = id.Substring(1).ToCharArray();
                }

                int check = 0;

                try
                {
                    for (int i = 1; i < 10; i++)
                    {
                        check += int.Parse((tags[i]).ToString()) * i;
                    }

                    check += int.Parse(tags[10].ToString());
                    check = check % 10;

                    if (tags[0].ToString().Equals(check.ToString()))
                    {
                        return true;
                    }

                    return false;
                }
                catch (Exception )
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Expects ten digits. Indices 0 to 8 are weighted 1,3,7 repeating by index modulo 3, and
        /// the result is compared with index 9. For "1234567897" the sum is 183, (10 - 3) % 10 = 7,
        /// and the final 7 matches.
        /// </summary>
        private static bool checkForFinland(string id)
        {
            if (id.Length != 10)
            {
                return false;
            }

            char[] tags = id.ToCharArray();
            int check = 0;

            try
            {
                for (int i = 0; i < 9; i++)
                {
                    if (i % 3 == 1)
                    {
                        check += int.Parse((tags[i]).ToString()) * 3;
                    }
                    else if (i % 3 == 2)
                    {
                        check += int.Parse((tags[i]).ToString()) * 7;
                    }
                    else
                    {
                        check += int.Parse((tags[i]).ToString());
                    }
                }

                // A remainder of 0 gives 10, which is folded back to 0 to stay a single digit.
                check = (10 - check % 10) % 10;

                if (tags[9].ToString().Equals(check.ToString()))
                {
                    return true;
                }

                return false;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts any ten-digit body; no check digit is computed.
        /// </summary>
        private static bool checkForFrance(string id)
        {
            if (id.Length == 10)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Expects ten digits. Indices 0 to 8 take weights 7,9,3,1 repeating by index modulo 4, and
        /// the sum modulo 10 itself, not subtracted from 10, must equal index 9. For "1000000007"
        /// only the first digit counts: 7 % 10 = 7, which matches.
        /// </summary>
        private static bool checkForHungary(string id)
        {
            if (id.Length != 10)
            {
                return false;
            }

            char[] tags = id.ToCharArray();
            int check = 0;

            try
            {
                for (int i = 0; i < 9; i++)
                {
                    if (i % 4 == 0)
                    {
                        check += int.Parse((tags[i]).ToString()) * 7;
                    }
                    else if (i % 4 == 1)
                    {
                        check += int.Parse((tags[i]).ToString()) * 9;
                    }
                    else if (i % 4 == 2)
                    {
                        check += int.Parse((tags[i]).ToString()) * 3;
                    }
                    else
                    {
                        check += int.Parse((tags[i]).ToString());
                    }
                }

                check = check % 10;

                if (tags[9].ToString().Equals(check.ToString()))
                {
                    return true;
                }

                return false;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// After the optional zero is dropped, index 7 holds the check digit and is left out of the
        /// sum. Weights are 8 on even indices below 7 and on odd indices above 7, and 7 elsewhere.
        /// That gives 8,7,8,7,8,7,8 for indices 0 to 6 and 7,8,7,8 for indices 8 to 11.
        /// </summary>
        private static bool checkForIreland(string id)
        {
            //Normally has 12 characters - if 13 and starts with '0', then remove it
            if (id.Length == 12 || (id.Length == 13 && id[0] == '0'))
            {
                char[] tags = id.ToCharArray();
                if (id.Length == 13)
                {
                    tags = id.Substring(1).ToCharArray();
                }

                int check = 0;

                try
                {
                    for (int i = 0; i < 12; i++)
                    {
                        if (i != 7)
                        {
                            if ((i % 2 == 0 && i < 7) || (i % 2 == 1 && i > 7))
                            {
                                check += int.Parse((tags[i]).ToString()) * 8;
                            }
                            else
                            {
                                check += int.Parse((tags[i]).ToString()) * 7;
                            }
                        }
                    }

                    // The result is always 1 to 9, so a stored 0 never matches. With every other
                    // digit 0 the sum is 0 and 9 - 0 = 9, so "000000090000" passes.
                    check = 9 - check % 9;

                    if (tags[7].ToString().Equals(check.ToString()))
                    {
                        return true;
                    }

                    return false;
                }
                catch (Exception )
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts any twelve-digit body on length alone.
        /// </summary>
        private static bool checkForItalyOrLatviaOrGreece(string id)
        {
            if (id.Length == 12)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts any eight-digit body on length alone.
        /// </summary>
        private static bool checkForLithuaniaOrBulgaria(string id)
        {
            if (id.Length == 8)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts a 7- or 8-digit body on length alone.
        /// </summary>
        private static bool checkForMaltaOrSlovenia(string id)
        {
            if (id.Length == 8 || id.Length == 7)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Expects nine digits. Indices 0 to 7 take weights 9,3,1,7 repeating by index modulo 4,
        /// and the sum modulo 10 must equal index 8. For "100000009", 1*9 = 9 matches the last
        /// digit.
        /// </summary>
        private static bool checkForHolland(string id)
        {
            if (id.Length == 9)
            {
                char[] tags = id.ToCharArray();
                int check = 0;

                try
                {
                    for (int i = 0; i < 8; i++)
                    {
                        if (i % 4 == 0)
                        {
                            check += int.Parse((tags[i]).ToString()) * 9;
                        }
                        else if (i % 4 == 1)
                        {
                            check += int.Parse((tags[i]).ToString()) * 3;
                        }
                        else if (i % 4 == 2)
                        {
                            check += int.Parse((tags[i]).ToString());
                        }
                        else
                        {
                            check += int.Parse((tags[i]).ToString()) * 7;
                        }
                    }

                    check = check % 10;

                    if (tags[8].ToString().Equals(check.ToString()))
                    {
                        return true;
                    }

                    return false;
                }
                catch (Exception )
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Expects twelve digits with the check digit at index 11. The first eleven digits are
        /// parsed into num, and whether num falls in one of the listed ranges decides which of two
        /// formulas computes the expected digit.
        /// </summary>
        private static bool checkForPoland(string id)
        {
            if (id.Length == 12)
            {
                try
                {
                    char[] tags = id.ToCharArray();
                    int check = 0;
                    long num = long.Parse(id.Substring(0, 11));

                    if ((num >= 501369726 && num <= 501681125) || (num >= 501913026 && num <= 502066375)
                        || (num >= 502326376 && num <= 502357425) || (num >= 502376526 && num <= 502384225)
                        || (num >= 502386076 && num <= 502516975) || (num >= 502524626 && num <= 502568525)
                        || (num >= 503693526 && num <= 503744925) || (num >= 504186926 && num <= 504252075)
                        || (num >= 504390426 && num <= 504392425) || (num >= 504394726 && num <= 504395725)
                        || (num >= 504405176 && num <= 504407025) || (num >= 504413026 && num <= 504416625)
                        || (num >= 505693526 && num <= 505841325))
                    {
                        // end is the five-character tail from index 7, so it takes in index 11 as
                        // well, and sNum covers indices 2 to 8. Each sNum digit is weighted 5, and
                        // (sum + end) % 7 + 1 gives an expected digit from 1 to 7.
                        int end = int.Parse(id.Substring(7));
                        string sNum = id.Substring(2, 7);
                        foreach (char c in sNum)
                        {
                            check += int.Parse(c.ToString()) * 5;
                        }

                        check = (check + end) % 7 + 1;
                    }
                    else
                    {
                        for (int i = 0; i < 11; i++)
                        {
                            if (i % 2 == 0)
                            {
                                check += int.Parse((tags[i]).ToString()) * 3;
                            }
                            else
                            {
                                check += int.Parse((tags[i]).ToString());
                            }
                        }

                        // Outside the ranges, the weights are 3,1 alternately. A remainder of 0
                        // gives 10, which is folded back to 0.
                        check = (10 - check % 10) % 10;
                    }

                    if (tags[11].ToString().Equals(check.ToString()))
                    {
                        return true;
                    }

                    return false;
                }
                catch (Exception )
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts an 11- or 12-digit body on length alone.
        /// </summary>
        private static bool checkForRomania(string id)
        {
            if (id.Length == 11 || id.Length == 12)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Expects eleven digits. Indices 0 to 9 are weighted 1,3 alternately starting with 1, 5 is
        /// added, and the expected final digit is 10 minus the total modulo 10. For "00000000005"
        /// the total is 5 and 10 - 5 = 5, which matches.
        /// </summary>
        private static bool checkForSweden(string id)
        {
            if (id.Length != 11)
            {
                return false;
            }

            char[] tags = id.ToCharArray();
            int check = 0;

            try
            {
                for (int i = 0; i < 10; i++)
                {
                    if (i % 2 == 1)
                    {
                        check += int.Parse((tags[i]).ToString()) * 3;
                    }
                    else
                    {
                        check += int.Parse((tags[i]).ToString());
                    }
                }

                check += 5;
                check = 10 - check % 10;

                // Only a remainder of 0 yields 10, so this step keeps the result to a single
                // digit.
                if (check >= 10)
                {
                    check -= 10;
                }

                if (tags[10].ToString().Equals(check.ToString()))
                {
                    return true;
                }

                return false;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Expects twelve digits and tries two places for the check digit, passing if either
        /// matches. First, the plain digit sum of indices 0 to 10, modulo 7 plus 1, is compared
        /// with index 11. For "000000000001" that gives 0 % 7 + 1 = 1, a match.
        /// </summary>
        private static bool checkForUnitedKingdom(string id)
        {
            if (id.Length != 12)
            {
                return false;
            }

            char[] tags = id.ToCharArray();
            int check = 0;

            try
            {
                string sNum = id.Substring(0, 11);
                foreach (char c in sNum)
                {
                    check += int.Parse(c.ToString());
                }

                check = (check % 7) + 1;
                if (tags[11].ToString().Equals(check.ToString()))
                {
                    return true;
                }

                // Second try: index 6 is the check digit, and the sum runs over indices 0 to 5 and
                // 7 to 11, so index 11 now counts as an ordinary digit. Both tries give values
                // from 1 to 7, so a check digit of 0, 8 or 9 never passes.
                check = 0;
                sNum = id.Substring(0, 6);
                foreach (char c in sNum)
                {
                    check += int.Parse(c.ToString());
                }
                sNum = id.Substring(7);
                foreach (char c in sNum)
                {
                    check += int.Parse(c.ToString());
                }

                check = (check % 7) + 1;
                if (tags[6].ToString().Equals(check.ToString()))
                {
                    return true;
                }

                return false;
            }
            catch (Exception )
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Carries the result of getIdFromString. IdBov holds the upper-cased country code joined to
    /// the body, which is shortened for AT, BE and LU. Chck holds the extracted digit, or 0 for
    /// codes that extract none.
    /// </summary>
    public class melrezaManuel
    {
        private int chck;
        private string idBov;
        public melrezaManuel(string i, int ch)
        {
            this.IdBov = i;
            this.Chck = ch;
        }
        public string IdBov
        {
            get { return idBov; }
            set { idBov = value; }
        }
        public int Chck
        {
            get { return chck; }
            set { chck = value; }
        }
    }
}
