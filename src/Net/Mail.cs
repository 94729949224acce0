/*
 * Builds and sends e-mail through a static SMTP setup that all callers share, and checks address
 * syntax. The convenience overloads assemble a MailMessage and all end in sendMail(MailMessage).
 * That method reads the static MailServer and Credentials at send time, so changing those fields
 * affects every later send in the process. The file-name overload opens the files as streams,
 * passes them to the dictionary overload and closes them afterwards. isValidEmails splits a list
 * and runs each part through a fresh EMailValidator, which converts an international domain to
 * ASCII before matching the address pattern.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Globalization;

namespace NORDEREN.Net
{
    public static partial class Mail
    {
        #region definitions

        public static string MailServer = "mail.example";
        public static ICredentialsByHost Credentials = null;
        /// <summary>
        /// Only sendMailHtml adds this as a blind copy; the other overloads ignore it.
        /// </summary>
        public static string BCC = null;

        #endregion

        #region Wrapper

        /// <summary>
        /// Verschicken einer Mail mit ANhängen über ein Dictionary damit diese auch benannt sind
        /// </summary>
        /// <param name="to">Emailadresse des Empfängers</param>
        /// <param name="from">Emailadresse des Senders</param>
        /// <param name="subject">Betreff der Email</param>
        /// <param name="body">Inhalt der Email</param>
        /// <param name="Attachments">Anhänge mit ihren Namen</param>
        public static void sendMail(string to, string from, string subject, string body, Dictionary<string,Stream> Attachments)
        {
            MailMessage msg = new MailMessage();
            msg.From = new MailAddress(from);
            msg.To.Add(to);
            msg.Subject = subject;
            msg.Body = body;
            if (Attachments != null)
            {
                // Entries with a null key or a null stream are skipped, and the key becomes the
                // attachment's file name in the mail.
                foreach (var key in Attachments.Keys)
                    if (key != null && Attachments[key] != null)
                        msg.Attachments.Add(new Attachment(Attachments[key], key));
            }

            sendMail(msg);
        }


        /// <summary>
        /// Verschicken einer Mail mit ANhängen über eine Stringliste
        /// </summary>
        /// <param name="to">Emailadresse des Empfängers</param>
        /// <param name="from">Emailadresse des Senders</param>
        /// <param name="subject">Betreff der Email</param>
        /// <param name="body">Inhalt der Email</param>
        /// <param name="Attachments">Liste der Dateinamen</param>
        public static void sendMail(string to, string from, string subject, string body, params string[] Attachments)
        {
            Dictionary<string, Stream> dict = null;
            if (Attachments != null)
            {
                dict = new Dictionary<string, Stream>(Attachments.Length);
                foreach (string file in Attachments)
                    if (!string.IsNullOrEmpty(file))
                    {
                        string fn = Path.GetFileNameWithoutExtension(file);
                        string ext = Path.GetExtension(file);
                        // Counts the keys already taken by this base name to build a unique key,
                        // so 'a.txt' then 'x/a.txt' give 'a.txt' and 'a2.txt', since a dictionary
                        // key may occur only once.
                        int cnt = dict.Keys.Where(k => k.StartsWith(fn)).Count() + 1;
                        string name = (cnt == 1 ? fn + ext : string.Format("{0}{1}{2}", fn, cnt, ext));
                        // Each file is opened here and stays open until the finally block below.
                        dict.Add(name, new FileStream(file, FileMode.Open, FileAccess.Read));
                    }
            }
            try
            {
                sendMail(to, from, subject, body, dict);
            }
            finally
            {
                // Streams are closed even when sending throws, and a failing Close is swallowed so
                // that the remaining streams still get closed.
                if (dict != null)
                {
                    foreach (string key in dict.Keys)
                        if (key != null && dict[key] != null)
                        {
                            try { dict[key].Close(); }
                            catch (Exception) { }
                        }
                }
            }
        }

        public static void sendMailHtml(string to, string from, string CC, string subject, string body, params string[] Attachments)
        {
            using MailMessage msg = new MailMessage();
            msg.From = new MailAddress(from);
            msg.To.Add(to);
            if (!string.IsNullOrEmpty(CC))
                msg.CC.Add(CC);
            msg.Subject = subject;
            msg.Body = body;
            msg.IsBodyHtml = true;
            if (!string.IsNullOrEmpty(BCC))
                msg.Bcc.Add(BCC);

            // Each file name goes straight to Attachment, which reads the file itself; repeated
            // names are not renamed here.
            if (Attachments != null)
            {
                foreach (string filename in Attachments)
                {
                    {
                        Attachment an = new Attachment(filename);
                        msg.Attachments.Add(an);
                    }
                }
            }
            sendMail(msg);
        }

        public static void sendMail(string to, string from, string subject, string body)
        {
            // The cast selects the params overload with no files, so no streams are opened.
            sendMail(to, from, subject, body, (string[])null);
        }

        #endregion

        /// <summary>
        /// Verschicken einer Mail aus einem MailMessage Objekt
        /// </summary>
        /// <param name="mail">MailMessage</param>
        public static void sendMail(MailMessage mail)
        {
            // A null message is ignored without error.
            if (mail == null)
                return;

            // A new client per call reads the current static server and login, so changes to them
            // take effect on the next send.
            using SmtpClient smtp = new SmtpClient(MailServer);

            if (Credentials != null)
                smtp.Credentials = Credentials;

            smtp.Send(mail);
        }


        /// <summary>
        /// Prüfung, ob die Email-Adressen korrekt geschrieben sind
        /// </summary>
        /// <param name="EMailAddresses">Kommagetrennte Emails, die überprüft werden sollen</param>
        /// <returns>true, falls alle Emails korrekt, sonst false</returns>
        public static bool isValidEmails(string EMailAddresses)
        {
            if (string.IsNullOrEmpty(EMailAddresses))
                return false;
            var adrs = EMailAddresses.Split(',');
            return adrs.All(a => isValidEmail(a));
        }


        /// <summary>
        /// Prüfung, ob die Email-Adresse korrekt geschrieben ist
        /// </summary>
        /// <param name="EmailAddress">Email, die überprüft werden soll</param>
        /// <returns>true, falls Email korrekt, sonst false</returns>
        public static bool isValidEmail(string EmailAddress)
        {
          EmailAddress = EmailAddress?.Trim();
          // A fresh validator per call keeps its invalid flag from being shared between calls.
          EMailValidator validator = new EMailValidator();
          return validator.IsValidEmail(EmailAddress);
        }

        #region class

        private class EMailValidator
        {
          public bool IsValidEmail(string strIn)
          {
            // The flag is reset first because DomainMapper sets it as a side effect during the
            // replacement below.
            invalid = false;
            if (String.IsNullOrEmpty(strIn))
              return false;

            // Use IdnMapping class to convert Unicode domain names.
            strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper,
                                  RegexOptions.None);
            // The flag is read after Replace because the mapping callback can only report a bad
            // domain through it.
            if (invalid)
              return false;

            // Return true if strIn is in valid e-mail format.
            return Regex.IsMatch(strIn,
                   @"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                   @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",
                   RegexOptions.IgnoreCase);
          }

          private string DomainMapper(Match match)
          {
            // IdnMapping class with default property values.
            IdnMapping idn = new IdnMapping();

            // Group 1 is the @ sign and group 2 is everything after it, which is converted to its
            // ASCII form; a domain that IdnMapping rejects marks the address invalid and is
            // returned unconverted.
            string domainName = match.Groups[2].Value;
            try
            {
              domainName = idn.GetAscii(domainName);
            }
            catch (ArgumentException)
            {
              invalid = true;
            }
            return match.Groups[1].Value + domainName;
          }

          private bool invalid = false;

        }
        #endregion
    }
}
