/*
 * Sends mail through Mail and HostMail to a local SMTP server and inspects what arrives. SmtpPeer
 * is an xUnit class fixture: it starts the server once for all MailTests, points the static
 * Mail.MailServer at it, and collects each parsed message with its envelope recipients and each
 * login as "user:password". The tests read the last entry right after a send, so they rely on the
 * send having delivered before it returns.
 */
using System.Buffers;
using System.Net.Mail;
using MimeKit;
using NORDEREN.Net;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Protocol;
using SmtpServer.Storage;
using Xunit;

namespace NORDEREN.Tests;

/// <summary>A real SMTP server on 127.0.0.1 port 25 (the SmtpServer package) that keeps what arrives.</summary>
public sealed class SmtpPeer : IDisposable
{
    /// <summary>
    /// Filled from the server's session tasks, hence the lock in SaveAsync; An holds the envelope
    /// recipients, which include BCC addresses absent from the headers.
    /// </summary>
    public readonly List<(MimeMessage Mail, string[] An)> Nachrichten = [];
    public readonly List<string> Anmeldungen = [];
    /// <summary>
    /// Cancelled in Dispose, which stops the server.
    /// </summary>
    readonly CancellationTokenSource stop = new();

    public SmtpPeer()
    {
        var options = new SmtpServerOptionsBuilder().ServerName("localhost")
            .Endpoint(e => e.Endpoint(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 25)).AllowUnsecureAuthentication())
            .Build();
        var dienste = new SmtpServer.ComponentModel.ServiceProvider();
        dienste.Add(new Ablage(this));
        dienste.Add(new Anmeldung(this));
        // Started without awaiting; port 25 on loopback must be free for the test process to bind.
        _ = new SmtpServer.SmtpServer(options, dienste).StartAsync(stop.Token);
        // A static setting, so every Mail call in the process now goes to this server.
        Mail.MailServer = "127.0.0.1";
    }

    public void Dispose() => stop.Cancel();

    class Ablage(SmtpPeer peer) : MessageStore
    {
        public override Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
        {
            // The bytes are copied out of the sequence and parsed with MimeKit; recipients are
            // rebuilt as user@host.
            lock (peer.Nachrichten) peer.Nachrichten.Add((MimeMessage.Load(new MemoryStream(buffer.ToArray())), transaction.To.Select(t => t.User + "@" + t.Host).ToArray()));
            return Task.FromResult(SmtpResponse.Ok);
        }
    }

    class Anmeldung(SmtpPeer peer) : UserAuthenticator
    {
        public override Task<bool> AuthenticateAsync(ISessionContext context, string user, string password, CancellationToken token)
        {
            lock (peer.Anmeldungen) peer.Anmeldungen.Add(user + ":" + password);
            // Any credentials are accepted; the tests only check what was offered.
            return Task.FromResult(true);
        }
    }
}

public class MailTests(SmtpPeer smtp) : IClassFixture<SmtpPeer>
{
    /// <summary>
    /// The last delivered message; throws if none has arrived yet.
    /// </summary>
    MimeMessage Letzte() => smtp.Nachrichten[^1].Mail;

    static IEnumerable<string> Anhaenge(MimeMessage m) => m.Attachments.OfType<MimePart>().Select(a => a.FileName);

    /// <summary>
    /// Each call writes a.txt into its own folder, so two attachments with the same file name can
    /// be built.
    /// </summary>
    static string Datei(string ordner, string inhalt)
    {
        Directory.CreateDirectory(ordner);
        var pfad = Path.Combine(ordner, "a.txt");
        File.WriteAllText(pfad, inhalt);
        return pfad;
    }

    [Fact]
    public void sendMail_und_sendMailHtml_liefern_an_den_Server()
    {
        var tmp = Directory.CreateTempSubdirectory().FullName;
        var a1 = Datei(Path.Combine(tmp, "1"), "eins");
        var a2 = Datei(Path.Combine(tmp, "2"), "zwei");

        Mail.sendMail("an@mail.example", "von@mail.example", "Betreff", "Text");
        var m = Letzte();
        Assert.Equal(("von@mail.example", "an@mail.example", "Betreff", "Text"), (m.From.Mailboxes.Single().Address, m.To.Mailboxes.Single().Address, m.Subject, m.TextBody.TrimEnd()));
        Assert.Empty(m.Attachments);

        Mail.sendMail("an@mail.example", "von@mail.example", "Dateien", "Text", a1, a2);
        // Two files both named a.txt arrive as a.txt and a2.txt, so duplicate names are made
        // distinct.
        Assert.Equal(["a.txt", "a2.txt"], Anhaenge(Letzte()));

        // The entry with a null stream is skipped; only x.txt is attached.
        Mail.sendMail("an@mail.example", "von@mail.example", "Streams", "Text", new Dictionary<string, Stream> { ["x.txt"] = new MemoryStream("x"u8.ToArray()), ["leer"] = null });
        Assert.Equal(["x.txt"], Anhaenge(Letzte()));

        // BCC is static, so the finally block resets it before later sends.
        Mail.BCC = "bcc@mail.example";
        try { Mail.sendMailHtml("an@mail.example", "von@mail.example", "cc@mail.example", "Html", "<b>fett</b>", a1); }
        finally { Mail.BCC = null; }
        m = Letzte();
        Assert.Equal("<b>fett</b>", m.HtmlBody);
        Assert.Equal("cc@mail.example", m.Cc.Mailboxes.Single().Address);
        Assert.Equal(["a.txt"], Anhaenge(m));
        // Opening with FileShare.None succeeds only if sending has released the attachment file.
        new FileStream(a1, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        // The envelope holds To, CC and the static BCC, sorted for comparison.
        Assert.Equal(["an@mail.example", "bcc@mail.example", "cc@mail.example"], smtp.Nachrichten[^1].An.Order());
        Directory.Delete(tmp, true);
    }

    [Fact]
    public void HostMail_meldet_sich_am_Server_an()
    {
        new HostMail("127.0.0.1", "benutzer", "kennwort").sendMail(new MailMessage("von@mail.example", "an@mail.example", "Host", "Text"));
        // A null message sends nothing: the last subject is still Host and no second login is
        // recorded.
        new HostMail("127.0.0.1").sendMail(null);
        Assert.Equal("Host", Letzte().Subject);
        // Only the instance given a user and password logged in.
        Assert.Equal(["benutzer:kennwort"], smtp.Anmeldungen);
    }

    [Fact]
    public void isValidEmail_prueft_Adressen()
    {
        // Surrounding spaces are tolerated and non-ASCII domains pass.
        Assert.True(Mail.isValidEmail(" anna@mail.example "));
        Assert.True(Mail.isValidEmail("anna@müller.de"));
        Assert.False(Mail.isValidEmail("anna@@mail.example"));
        Assert.False(Mail.isValidEmail(null));
        // A comma-separated list passes only if every address is valid; an empty string fails.
        Assert.True(Mail.isValidEmails("a@mail.example, b@mail.example"));
        Assert.False(Mail.isValidEmails("a@mail.example,kaputt"));
        Assert.False(Mail.isValidEmails(""));
    }
}
