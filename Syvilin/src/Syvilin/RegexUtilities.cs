/*
 * Checks whether a string is shaped like an email address. First it rewrites the domain after the
 * first @ into its ASCII form with IdnMapping; if that conversion throws, a static flag marks the
 * input invalid. Otherwise the result must match one case-insensitive pattern, which accepts a
 * quoted or plain local part and a dotted host name or bracketed IPv4 address.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Syvilin
{
    public static class RegexUtilities
    {
        /// <summary>
        /// Static flag set by DomainMapper during a replace, and cleared at the start of each
        /// IsValidEmail call.
        /// </summary>
        static bool invalid;

        public static bool IsValidEmail(string strIn)
        {
            invalid = false;
            if (String.IsNullOrEmpty(strIn))
                return false;

            // Use IdnMapping class to convert Unicode domain names.
            strIn = Regex.Replace(strIn, @"(@)(.+)$", DomainMapper,
                                  RegexOptions.None);
            // Set when the domain could not be converted to ASCII, which rejects the address
            // before the pattern test.
            if (invalid)
                return false;

            // Return true if strIn is in valid e-mail format.
            return Regex.IsMatch(strIn,
                   @"^(?("")(""[^""]+?""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                   @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",
                          RegexOptions.IgnoreCase);
        }

        private static string DomainMapper(Match match)
        {
            // IdnMapping class with default property values.
            IdnMapping idn = new IdnMapping();

            // Group 2 holds everything after the first @ in the input, and group 1 is the @
            // itself.
            string domainName = match.Groups[2].Value;
            try
            {
                domainName = idn.GetAscii(domainName);
            }
            catch
            {
                // A conversion failure cannot be returned through the replace callback, so it is
                // recorded in the shared flag.
                invalid = true;
            }
            return match.Groups[1].Value + domainName;
        }
    }
}
