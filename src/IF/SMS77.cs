/*
 * Sends one text message through an HTTP gateway and reports success or throws. sendSMS checks the
 * number and text length, then builds a GET query with credentials, recipient, URL-encoded text
 * and an optional send time. It reads the plain-text reply: one starting with "100" returns true,
 * and any other reply is looked up in the error table to build the exception message.
 */
using NORDEREN.Sys;
using System;
using System.Collections.Generic;
using System.Net;
using System.Web;

namespace NORDEREN.IF
{
    public static class SMS77
    {
        /// <summary>
        /// Adresse des SMS-Gateways, an die sendSMS seine Anfragen schickt.
        /// </summary>
        public static string Gateway = "https://gateway.sms77.io/api/sms";

        /// <summary>
        /// Maps gateway reply codes to German messages; a code not listed here makes the exception
        /// show the raw reply instead.
        /// </summary>
        static Dictionary<int, string> SMSFehler = new Dictionary<int, string>() {
                { 101,"Versand an mindestens einen Empfänger fehlgeschlagen"},
                { 201, "Absender ungültig. Erlaubt sind max 11 alphanumerische oder 16 numerische Zeichen." },
                { 202, "Empfängernummer ungültig" },
                { 300, "Variable p ist nicht angeben"},
                { 301, "Variable to nicht gesetzt"},
                { 304, "Variable type nicht gesetzt"},
                { 305, "Variable text nicht gesetzt" },
                { 400, "type ungültig. Siehe erlaubte Werte oben." },
                { 401, "Variable text ist zu lang" },
                { 402, "Reloadsperre – diese SMS wurde bereits innerhalb der letzten 180 Sekunden verschickt" },
                { 403, "Maximales Limit pro Tag für diese Nummer erreicht." },
                { 500, "Zu wenig Guthaben vorhanden." },
                {600,"Carrier Zustellung misslungen"},
                { 700, "Unbekannter Fehler" },
                { 900, "Authentifizierung ist fehlgeschlagen. Bitte Benutzer und Api Key prüfen" },
                { 902 , "http API für diesen Account deaktiviert"},
                { 903, "Server IP ist falsch" },
                { 11, "SMS Carrier temporär nicht verfügbar" }
            };
        public static bool sendSMS(string SmsNr, string text, string u = "sms-user@mail.example", string p = "YOUR_API_KEY", DateTime? Datum = null, bool AllowLongText = false, SecurityProtocolType st = SecurityProtocolType.Tls12)
        {
            if (!SmsNr.Is(StringEx.Validations.TelefonDeutschMitDW)) { throw new InvalidOperationException($"{SmsNr} ist keine deutsche Telefonnummer!"); }
            ArgumentNullException.ThrowIfNull(text);
            // Up to 4000 characters are allowed, or up to 20000 when AllowLongText is set; for
            // example 5000 characters pass only with the flag, and 25000 never pass.
            if ((text.Length > 4000 && !AllowLongText) || text.Length > 20000) { throw new InvalidOperationException("text ist zu lang. Max. Länge ist 4.000 Zeichen bzw., wenn konfiguriert 20.000 Zeichen!"); }
            string url = null;
            if (Datum is not null)
            {
                // Converting to UTC first makes ToUnixTimeSeconds use the correct instant, so
                // delay is an absolute timestamp, not a duration.
                DateTimeOffset versandDatum = Datum.Value.ToUniversalTime();
                long delay = versandDatum.ToUnixTimeSeconds();
                url = $"{Gateway}?u={u}&p={p}&to={SmsNr}&text={HttpUtility.UrlEncode(text)}&delay={delay}";
            }
            else
            {
                url = $"{Gateway}?u={u}&p={p}&to={SmsNr}&text={HttpUtility.UrlEncode(text)}";
            }
            // This setting is process-wide, so it also applies to other connections made by the
            // program.
            ServicePointManager.SecurityProtocol = st;
            using WebClient webClient = new();
            string antwort = webClient.DownloadString(url);
            if (antwort.StartsWith("100")) { return true; }
            int FehlerNr = 11;
            // Up to three leading characters are parsed, so "902" yields the deactivated-API
            // message. A failed parse sets FehlerNr to 0, which is not in the table.
            if (!antwort.StartsWith("11")) { int.TryParse(antwort.Substring(0, Math.Min(3, antwort.Length)), out FehlerNr); }
            throw new InvalidOperationException($"Fehler Nummer {FehlerNr}: {SMSFehler.GetValueOrDefault(FehlerNr, antwort)}");
        }

    }
}
