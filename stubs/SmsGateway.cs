/*
 * Stand-in for an SMS gateway (the real one commands phones, so it is not rebuilt): an HttpListener
 * on 127.0.0.1 that answers a GET the way SMS77.sendSMS reads it. "100" keeps the message when u
 * and p match the account it was started with, "900" answers a wrong key, "202" an empty number
 * and "305" an empty text.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Stubs;

public sealed class SmsGateway : IDisposable
{
    public record Nachricht(string To, string Text, string? Delay);

    private readonly HttpListener listener = new();
    private readonly string user;
    private readonly string key;
    private readonly List<Nachricht> nachrichten = [];

    /// <summary>Die Adresse des Gateways, etwa für SMS77.Gateway.</summary>
    public string Url { get; }

    public SmsGateway(string user, string key)
    {
        this.user = user;
        this.key = key;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = $"http://127.0.0.1:{port}/api/sms";
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        _ = Task.Run(Loop);
    }

    public IReadOnlyList<Nachricht> Nachrichten
    {
        get { lock (nachrichten) return nachrichten.ToList(); }
    }

    private async Task Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            var q = ctx.Request.QueryString;
            string antwort;
            if (q["u"] != user || q["p"] != key) antwort = "900";
            else if (string.IsNullOrEmpty(q["to"])) antwort = "202";
            else if (string.IsNullOrEmpty(q["text"])) antwort = "305";
            else
            {
                lock (nachrichten) nachrichten.Add(new(q["to"]!, q["text"]!, q["delay"]));
                antwort = "100";
            }
            var bytes = Encoding.UTF8.GetBytes(antwort);
            ctx.Response.ContentType = "text/plain";
            await ctx.Response.OutputStream.WriteAsync(bytes);
            ctx.Response.Close();
        }
    }

    public void Dispose() => listener.Close();
}
