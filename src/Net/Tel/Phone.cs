/*
 * Normalises a free-form phone number to E.164 text, or returns null when the input is blank or
 * the result is not 8 to 15 digits.
 */
using System;
using System.Text.RegularExpressions;

namespace NORDEREN.Net.Tel
{
    public class Phone
    {
        public static string ToE164(string input, string defaultCountryCode = "49")
        {
            if (string.IsNullOrWhiteSpace(input)) return null;

            // 1) alles außer Ziffern und Plus raus
            string digits = Regex.Replace(input, @"[^\d+]", "");
            // 2) mehrere Pluse am Anfang/innen reduzieren
            digits = Regex.Replace(digits, @"(?<=.)\+", ""); // nur einzelnes "+" am Anfang zulassen

            // führende 00 -> +
            if (digits.StartsWith("00")) digits = "+" + digits.Substring(2);

            // Falls schon mit +, direkt validieren
            if (!digits.StartsWith("+"))
            {
                // führende 0 weg, dann Ländervorwahl voranstellen
                digits = digits.TrimStart('0');

                // The earlier steps keep only digits and a single leading plus and turn a leading
                // 00 into a plus, so '+49+30' becomes '+4930'. Here '0171 1234567' becomes
                // '1711234567' and then '+491711234567', which has 12 digits and passes.
                digits = "+" + defaultCountryCode + digits;
            }

            // finale Validierung (reine Zielstruktur)
            if (!Regex.IsMatch(digits, @"^\+\d+$")) return null;

            // Länge: 8–15 Ziffern ohne +
            var localNational = digits.Length - 1; // ohne +
            // For example, '0049 30 123' gives '+4930123', which has 7 digits and is rejected.
            if (localNational < 8 || localNational > 15) return null;

            return digits; // E.164
        }
    }
}
