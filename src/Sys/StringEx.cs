/*
 * String helpers: Filter removes the given characters (or keeps only them), Is checks a string
 * against one of the known formats.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace NORDEREN.Sys
{
    public static class StringEx
    {
        public enum Validations
        {
            /// <summary>
            /// Deutsche Telefonnummer (+49, 0049 oder 0), Ziffern gruppiert durch Leerzeichen, '/' oder '-', ggf. mit Durchwahl nach '-'.
            /// </summary>
            TelefonDeutschMitDW,
        }

        /// <summary>
        /// Entfernt die angegebenen Zeichen (<paramref name="Behalten"/> false) oder behält nur diese (true).
        /// </summary>
        public static string Filter(this string s, char[] Zeichen, bool Behalten)
        {
            if (s == null) return null;
            return new string(s.Where(c => Zeichen.Contains(c) == Behalten).ToArray());
        }

        public static bool Is(this string s, Validations v)
        {
            if (s == null) return false;
            switch (v)
            {
                case Validations.TelefonDeutschMitDW:
                    return Regex.IsMatch(s.Trim(), @"^(\+49|0049|0) ?[1-9][0-9]*([ /-][0-9]+)*$");
                default:
                    return false;
            }
        }
    }
}
