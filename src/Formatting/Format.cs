/*
 * Reads numbers written with a decimal point or in German notation, and formats numbers or dates
 * found in a text by a .NET format string.
 */
using System;
using System.Globalization;

namespace NORDEREN.Formatting
{
    public static class Format
    {
        /// <summary>
        /// Liest '12.5' und deutsches '1.234,5' gleichermaßen; null, wenn der Text keine Zahl ist.
        /// </summary>
        public static double? Str2Dbl(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            s = s.Trim();
            // Mit Komma gilt die deutsche Schreibweise: Punkte trennen Tausender.
            if (s.Contains(','))
                s = s.Replace(".", "").Replace(',', '.');
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;
        }

        /// <summary>
        /// Eine Zahl oder ein Datum im Text wird mit dem Formatstring formatiert, anderer Text bleibt, wie er ist.
        /// </summary>
        public static object? FormatData(string value, string format)
        {
            var d = Str2Dbl(value);
            if (d != null) return d.Value.ToString(format);
            if (DateTime.TryParse(value, out var dt)) return dt.ToString(format);
            return value;
        }
    }
}
