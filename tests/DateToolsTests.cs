/*
 * Checks the German date helpers: text expressions resolved by DateTools.preProcessDate, DateTime
 * extension methods, clamping with Cut, and range arithmetic on Zeitraum. Values that depend on
 * today are built with the same DateTime arithmetic, so the tests pass on any day.
 */
using System.Globalization;
using NORDEREN.Chronos;
using Xunit;

namespace NORDEREN.Tests;

public class DateToolsTests
{
    /// <summary>
    /// dd.MM.yyyy is the form in which preProcessDate writes the dates it resolves.
    /// </summary>
    static string D(DateTime d) => d.ToString("dd.MM.yyyy");

    [Fact]
    public void preProcessDate_ersetzt_Ausdruecke_durch_Daten()
    {
        // Sets the culture of the running thread so German words and the day-month-year order are
        // read as intended; it stays set for later code on this thread.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var heute = DateTime.Today;
        // Only the expression is replaced; the word "ab" before it is kept.
        Assert.Equal($"ab {D(heute.AddDays(1))}", DateTools.preProcessDate("ab morgen"));
        Assert.Equal(D(heute.AddDays(-14)), DateTools.preProcessDate("vor 2 Wochen"));
        Assert.Equal(D(heute.AddMonths(3)), DateTools.preProcessDate("in 3 Monaten"));
        // Arithmetic on a literal date: 01.01.2027 plus 3 days gives 04.01.2027.
        Assert.Equal("04.01.2027", DateTools.preProcessDate("01.01.2027 + 3 Tage"));
        Assert.Equal(D(heute.AddDays(2).AddYears(-1)), DateTools.preProcessDate("übermorgen - 1 Jahre"));
        // The first day of the following month, e.g. 01.01.2027 when today is 18.12.2026.
        Assert.Equal(D(new DateTime(heute.Year, heute.Month, 1).AddMonths(1)), DateTools.preProcessDate("nächster Erster"));
        Assert.Equal(D(new DateTime(heute.Year, 12, 31)), DateTools.preProcessDate("Jahresende"));
        Assert.Equal(D(new DateTime(heute.Year, 1, 1)), DateTools.preProcessDate("Jahresanfang"));
        // Text without a recognized expression comes back unchanged.
        Assert.Equal("kein Datum", DateTools.preProcessDate("kein Datum"));
    }

    [Fact]
    public void Datumshelfer()
    {
        // 18.12.2026 at 10:00; the time shows which helpers drop it.
        var d = new DateTime(2026, 12, 18, 10, 0, 0);
        // December rolls over into the next year, and all three results are at midnight.
        Assert.Equal(new DateTime(2027, 1, 1), d.NaechsterErster());
        Assert.Equal(new DateTime(2026, 12, 1), d.LetzterErster());
        Assert.Equal(new DateTime(2026, 1, 1), d.Neujahr());
        // Age is the span from the value to now; the 59 to 61 minute window absorbs the time the
        // call takes.
        Assert.InRange(DateTime.Now.AddHours(-1).Age().TotalMinutes, 59, 61);
        Assert.True(d.isBetween(d.Date, d));
        // The range d.Date to d.Date is midnight only, and 10:00 lies past it.
        Assert.False(d.isBetween(d.Date, d.Date));
        // With the third argument true the same range includes d despite its time of day.
        Assert.True(d.isBetween(d.Date, d.Date, true));
        Assert.True(d.sameMonth(new DateTime(2026, 12, 31)));
        // The same month in another year does not count.
        Assert.False(d.sameMonth(new DateTime(2025, 12, 18)));
        Assert.True("18.12.2026".TryParseExacti("dd.MM.yyyy", out var r) && r == d.Date);
        // The format must match exactly, so an ISO date is rejected.
        Assert.False("2026-12-18".TryParseExacti("dd.MM.yyyy", out _));
    }

    [Fact]
    public void Cut_begrenzt_auf_die_Grenzen()
    {
        var a = new DateTime(2026, 1, 1);
        var b = new DateTime(2026, 6, 30);
        // Bounds may come in either order: (b, a) still clamps an earlier date up to a.
        Assert.Equal(a, new DateTime(2025, 5, 5).Cut(b, a));
        Assert.Equal(b, new DateTime(2027, 5, 5).Cut(a, b));
        Assert.Equal(new DateTime(2026, 3, 3), new DateTime(2026, 3, 3).Cut(a, b));
        // With no bounds the date is returned unchanged.
        Assert.Equal(new DateTime(2020, 3, 3), new DateTime(2020, 3, 3).Cut());
    }

    [Fact]
    public void Zeitraum_Schnitt_Vereinigung_und_Beruehrung()
    {
        // Built end first; the constructor puts the earlier date into Beginn, as the next
        // assertion checks.
        var q1 = new Zeitraum(new DateTime(2026, 3, 31), new DateTime(2026, 1, 1));
        var maerzBisJuni = new Zeitraum(new DateTime(2026, 3, 1), new DateTime(2026, 6, 30));
        var herbst = new Zeitraum(new DateTime(2026, 9, 1), new DateTime(2026, 11, 30));
        Assert.Equal(new DateTime(2026, 1, 1), q1.Beginn);
        Assert.True(q1.Contains(new DateTime(2026, 2, 1)));

        var schnitt = q1.Intersect(maerzBisJuni);
        Assert.Equal((new DateTime(2026, 3, 1), new DateTime(2026, 3, 31)), (schnitt.Beginn, schnitt.Ende));
        // Disjoint ranges intersect to an empty Zeitraum.
        Assert.True(q1.Intersect(herbst).Empty);

        var eins = Assert.Single(q1.Merge(maerzBisJuni));
        Assert.Equal((new DateTime(2026, 1, 1), new DateTime(2026, 6, 30)), (eins.Beginn, eins.Ende));
        Assert.Equal(2, q1.Merge(herbst).Count);
        // Merging with the empty range returns q1 alone.
        Assert.Equal(q1.Beginn, Assert.Single(q1.Merge(Zeitraum.LeererZeitraum)).Beginn);

        // Cut returns the parts of this range lying inside each given range and drops empty ones:
        // February 1 to March 31 from q1, September 1 to October 1 from herbst, nothing from 2027.
        var teile = new Zeitraum(new DateTime(2026, 2, 1), new DateTime(2026, 10, 1)).Cut(q1, herbst, new Zeitraum(new DateTime(2027, 1, 1), new DateTime(2027, 2, 1)));
        Assert.Equal([new DateTime(2026, 2, 1), new DateTime(2026, 9, 1)], teile.Select(t => t.Beginn));
        Assert.Equal(new DateTime(2026, 10, 1), teile[1].Ende);

        // Overlapping ranges touch.
        Assert.True(Zeitraum.Touching(q1, maerzBisJuni));
        Assert.False(Zeitraum.Touching(q1, herbst));
        // A range lying wholly inside the other also touches.
        Assert.True(Zeitraum.Touching(new Zeitraum(new DateTime(2026, 2, 1), new DateTime(2026, 2, 28)), q1));
        // Ranges sharing only an end point, here February 1, count as touching.
        Assert.True(Zeitraum.Touching(new DateTime(2026, 1, 1), new DateTime(2026, 2, 1), new DateTime(2026, 2, 1), new DateTime(2026, 3, 1)));
    }
}
