/*
 * Tests the HTTP helpers against a local HttpListener, phone number conversion to E.164, proxy
 * failure counting and HTML form field rendering. Peer records each request as method, Cookie
 * header and body, skipping empty parts, then lets the test's callback write the response before
 * closing it.
 */
using System.Net;
using System.Net.Sockets;
using NORDEREN.Net;
using NORDEREN.Net.Html;
using NORDEREN.Net.Tel;
using Xunit;

namespace NORDEREN.Tests;

public class WebTests
{
    /// <summary>An HttpListener on 127.0.0.1 that notes each request and lets the test answer it.</summary>
    sealed class Peer : IDisposable
    {
        readonly HttpListener listener = new();
        public readonly List<string> Anfragen = [];
        public readonly string Url;

        public Peer(Func<HttpListenerContext, Task> antwort)
        {
            // Binding to port 0 lets the system choose a free port; the probe stops again so the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // Requests are handled one at a time in the background; Dispose closes the listener,
            // which ends the loop.
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var ctx = await listener.GetContextAsync();
                    var body = await new StreamReader(ctx.Request.InputStream).ReadToEndAsync();
                    // Locked because the test reads Anfragen from another thread.
                    lock (Anfragen) Anfragen.Add(string.Join(" ", new[] { ctx.Request.HttpMethod, ctx.Request.Headers["Cookie"], body }.Where(t => !string.IsNullOrEmpty(t))));
                    await antwort(ctx);
                    // Closing sends the response, including any headers the callback set.
                    ctx.Response.Close();
                }
            });
        }

        public void Dispose() => listener.Close();
    }

    [Fact]
    public void WebClientEx_sendet_Cookies_und_bricht_nach_TimeOut_ab()
    {
        using var peer = new Peer(async ctx =>
        {
            // /langsam is delayed beyond the client's timeout; every response sets a session
            // cookie.
            if (ctx.Request.Url.AbsolutePath == "/langsam") await Task.Delay(3000);
            ctx.Response.Headers.Add("Set-Cookie", "sitzung=42; Path=/");
        });
        using var wc = new WebClientEx { UseCookies = true };
        wc.DownloadString(peer.Url);
        // With UseCookies the cookie from the first response is sent on the second request.
        wc.DownloadString(peer.Url);
        Assert.Equal(["GET", "GET sitzung=42"], peer.Anfragen);

        using var ohne = new WebClientEx();
        ohne.DownloadString(peer.Url);
        // A fresh client without UseCookies sends no cookie.
        Assert.Equal("GET", peer.Anfragen[^1]);

        using var ungeduldig = new WebClientEx { UseTimeOut = true, TimeOut = 300 };
        // 300 ms against a 3000 ms delay must end in a WebException with status Timeout.
        var ex = Assert.Throws<WebException>(() => ungeduldig.DownloadString(peer.Url + "langsam"));
        Assert.Equal(WebExceptionStatus.Timeout, ex.Status);
    }

    [Fact]
    public void UploadValues_sendet_Paare()
    {
        using var peer = new Peer(_ => Task.CompletedTask);
        using var wc = new WebClient();
        // The extra arguments alternate name and value and are posted form-encoded, as a=1&b=2.
        wc.UploadValues(peer.Url, "a", "1", "b", "2");
        // An odd count throws before any request, so only the first POST is recorded.
        Assert.Throws<ArgumentException>(() => wc.UploadValues(peer.Url, "a", "1", "b"));
        Assert.Equal(["POST a=1&b=2"], peer.Anfragen);
    }

    [Fact]
    public void Phone_ToE164()
    {
        Assert.Equal("+491711234567", Phone.ToE164("0171 1234567"));
        // A leading 0 and a leading 0049 both become +49.
        Assert.Equal("+4930123456", Phone.ToE164("0049 30 123456"));
        // Spaces, parentheses and hyphens are dropped, while the digit in parentheses is kept.
        Assert.Equal("+43123456789", Phone.ToE164("+43 (1) 234-56789"));
        Assert.Null(Phone.ToE164(" "));
        Assert.Null(Phone.ToE164("0049 30 123"));
        // Blank input, a number too short and one too long give null; +49 plus 16 digits makes 18,
        // above the 15 that E.164 allows.
        Assert.Null(Phone.ToE164("0049 1234 5678 9012 3456"));
    }

    [Fact]
    public void MyProxy_zaehlt_Fehler()
    {
        var p = new MyProxy("proxy.example", 8080);
        // Fail reports true once three failures are counted.
        Assert.False(p.Fail());
        Assert.False(p.Fail());
        Assert.True(p.Fail());
        // Succeed does not reset the count: after three failures one Succeed and another Fail are
        // again at the limit, and two more Succeed calls bring it below.
        p.Succeed();
        Assert.True(p.Fail());
        p.Succeed();
        p.Succeed();
        Assert.False(p.Fail());
        Assert.Equal("proxy.example:8080", p.ToString());
    }

    [Fact]
    public void Html_Felder_rendern()
    {
        var text = new TextFeld("Name", "f1") { LabelText = "Ihr Name", Default = "<Anna & Ben>" };
        // The default value is HTML-encoded inside the value attribute, and the field ends with
        // <br />.
        Assert.Equal("<label for='f1'>Ihr Name</label> <input type='text' id='f1' name='f1' value='&lt;Anna &amp; Ben&gt;' /><br />", text.Render());
        // Without LabelText the label shows the name, and the one-argument constructor also uses
        // it as id.
        Assert.StartsWith("<label for='Ort'>Ort</label> ", new TextFeld("Ort").Render());

        // With HtmlTrenner empty nothing follows the select; the default Typ renders a drop-down
        // with size='1'.
        var liste = new Werteliste("Farbe") { Werte = new Dictionary<string, string> { ["r"] = "Rot", ["g"] = "Gelb" }, HtmlTrenner = "" };
        Assert.Equal("<label for='Farbe'>Farbe</label> <select id='Farbe' name='Farbe' size='1'><option value='r'>Rot</option><option value='g'>Gelb</option></select>", liste.Render());
        liste.Typ = Werteliste.Feldtyp.Listbox;
        // As Listbox the size attribute is left out.
        Assert.Contains("<select id='Farbe' name='Farbe' >", liste.Render());

        var felder = new Feldliste();
        felder.Add(text, "Person");
        felder.Add(liste);
        felder.Add(new TextFeld(), "Person");
        // Fields are grouped by area name in first-use order; a field added without one lands
        // under "".
        Assert.Equal(["Person", ""], felder.Bereiche.Keys);
        Assert.Same(text, felder.Bereiche["Person"][0].Feld);
        Assert.Equal(2, felder.Bereiche["Person"].Count);
        Assert.Same(liste, felder.Bereiche[""].Single().Feld);
        // Counting the list counts the fields of all areas.
        Assert.Equal(3, felder.Count());
        Assert.Throws<ArgumentNullException>(() => felder.Add(null));
    }
}
