/*
 * Sends SMS through SMS77 to a local gateway from Stubs, which records each message with number,
 * text and send time. xUnit builds a new SmsTests for each test, so each test gets a fresh gateway
 * and points the static SMS77.Gateway at it.
 */
using System.Web;
using NORDEREN.IF;
using Stubs;
using Xunit;

namespace NORDEREN.Tests;

public class SmsTests : IDisposable
{
    readonly SmsGateway gateway = new("kunde@mail.example", "SCHLUESSEL");

    public SmsTests() => SMS77.Gateway = gateway.Url;

    public void Dispose() => gateway.Dispose();

    [Fact]
    public void sendSMS_uebergibt_die_Nachricht_dem_Gateway()
    {
        var datum = new DateTime(2026, 12, 24, 18, 0, 0, DateTimeKind.Utc);
        // The send time reaches the gateway as seconds since 1970-01-01 UTC, so 24.12.2026 18:00
        // UTC is 1798135200; without a date none is sent. The ampersand and umlaut arrive intact.
        Assert.True(SMS77.sendSMS("0171 1234567", "Frohe Weihnachten & ä", "kunde@mail.example", "SCHLUESSEL", datum));
        Assert.True(SMS77.sendSMS("030/123456-78", "ohne Datum", "kunde@mail.example", "SCHLUESSEL"));
        Assert.Equal(
            [new("0171 1234567", "Frohe Weihnachten & ä", "1798135200"), new("030/123456-78", "ohne Datum", null)],
            gateway.Nachrichten);
    }

    [Fact]
    public void sendSMS_Fehler_und_Pruefungen()
    {
        var ex = Assert.Throws<InvalidOperationException>(() => SMS77.sendSMS("0171 1234567", "Hallo", "kunde@mail.example", "FALSCH"));
        // Gateway error codes are raised as InvalidOperationException carrying the code and its
        // German text.
        Assert.Equal("Fehler Nummer 900: Authentifizierung ist fehlgeschlagen. Bitte Benutzer und Api Key prüfen", ex.Message);
        ex = Assert.Throws<InvalidOperationException>(() => SMS77.sendSMS("0171 1234567", "", "kunde@mail.example", "SCHLUESSEL"));
        Assert.StartsWith("Fehler Nummer 305:", ex.Message);

        // Numbers outside Germany are rejected before sending.
        ex = Assert.Throws<InvalidOperationException>(() => SMS77.sendSMS("+1 555 1234", "Hallo", "kunde@mail.example", "SCHLUESSEL"));
        Assert.Equal("+1 555 1234 ist keine deutsche Telefonnummer!", ex.Message);
        // A number containing letters throws even when no credentials are given.
        Assert.Throws<InvalidOperationException>(() => SMS77.sendSMS("0171 12a", "Hallo"));
        var lang = new string('x', 4001);
        Assert.Throws<InvalidOperationException>(() => SMS77.sendSMS("0171 1234567", lang, "kunde@mail.example", "SCHLUESSEL"));
        // None of the rejected calls reached the gateway's list.
        Assert.Empty(gateway.Nachrichten);
        // AllowLongText lets the 4001-character text through, and the 0049 prefix counts as
        // German.
        Assert.True(SMS77.sendSMS("0049 171 1234567", lang, "kunde@mail.example", "SCHLUESSEL", AllowLongText: true));
        Assert.Equal(lang, Assert.Single(gateway.Nachrichten).Text);
    }
}
