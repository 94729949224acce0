/*
 * Sends a ready-built MailMessage over SMTP, using the server and optional login that are fixed
 * when the instance is created.
 */
using System.Net;
using System.Net.Mail;
namespace NORDEREN.Net
{
    public class HostMail
    {
        #region Member

        private string MailServer { get; set; } = "mail.example";
        private ICredentialsByHost Credentials { get; set; } = null;

        #endregion

        #region Konstruktoren
        /// <summary>
        /// The credential constructor chains through the server constructor, so both set MailServer
        /// the same way.
        /// </summary>
        private HostMail() { }

        public HostMail(string MailServer) : this()
        {
            this.MailServer = MailServer;
        }

        public HostMail(string MailServer, string UserName, string Password) : this(MailServer)
        {
            this.Credentials = new NetworkCredential(UserName, Password);
        }
        #endregion



        /// <summary>
        /// Verschicken einer Mail aus einem MailMessage Objekt
        /// </summary>
        /// <param name="mail">MailMessage</param>
        public void sendMail(MailMessage mail)
        {
            // A null message is ignored without error.
            if (mail == null)
                return;

            // A new client is made for each call, and credentials are set only when they were
            // given.
            using SmtpClient smtp = new SmtpClient(MailServer);

            if (Credentials != null)
                smtp.Credentials = Credentials;

            smtp.Send(mail);
        }
    }
}
