/*
 * Provides DateTime extension helpers for month and year anchors, inclusive range checks and
 * clamping, plus a preprocessor for German relative-date phrases. preProcessDate calls
 * preProcessDateI repeatedly until the text stops changing. Each pass replaces recognised phrases
 * such as "morgen" or "vor 3 Wochen" with dates in dd.MM.yyyy form, then resolves one "date +/- N
 * unit" expression. Plain phrases map to a day offset from today, while offsets above MAXVAL
 * select a case in Spezialfall. Every result depends on the current clock.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace NORDEREN.Chronos;

[DebuggerNonUserCode]
public static class DateTools
{
    /// <summary>
    /// Returns the first day of the following month, so 15 March gives 1 April; a date already on
    /// the 1st still moves a full month ahead.
    /// </summary>
    public static System.DateTime NaechsterErster(this System.DateTime from) => new System.DateTime(from.Year, from.Month, 1).AddMonths(1);
    /// <summary>
    /// Measured against local Now, so a future dt gives a negative span.
    /// </summary>
    public static TimeSpan Age(this DateTime dt) => System.DateTime.Now - dt;
    public static System.DateTime LetzterErster(this DateTime from) => new DateTime(from.Year, from.Month, 1);
    public static System.DateTime Neujahr(this DateTime from) => new DateTime(from.Year, 1, 1);

    /// <summary>
    /// Both bounds are inclusive, and d1 must not be later than d2, otherwise no dt can satisfy
    /// both comparisons.
    /// </summary>
    public static bool isBetween(this DateTime dt, DateTime d1, DateTime d2, bool WholeDays = false)
    {

        // Dropping the time parts lets any moment on d2's day still count as inside.
        if (WholeDays)
        {
            d1 = d1.Date;
            d2 = d2.Date;
            dt = dt.Date;
        }

        return dt.CompareTo(d1) > -1 && dt.CompareTo(d2) < 1;
    }

    /// <summary>
    /// Builds the first and last day of other's month and compares whole days, so any time of day
    /// within that month matches.
    /// </summary>
    public static bool sameMonth(this DateTime dt, System.DateTime other)
    {
        var d1 = new DateTime(other.Year, other.Month, 1);
        var d2 = new DateTime(other.Year, other.Month, DateTime.DaysInMonth(other.Year, other.Month));
        return isBetween(dt, d1, d2, true);
    }

    public static DateTime Cut(this DateTime dt, params DateTime[] Grenzen)
    {
        // Schneidet dt auf den Bereich, den die Grenzen aufspannen.
        if (Grenzen == null || Grenzen.Length == 0) return dt;
        // Taking the min and max makes the order of the bounds irrelevant; a single bound forces
        // the result to that value.
        var min = Grenzen.Min();
        var max = Grenzen.Max();
        return dt < min ? min : dt > max ? max : dt;
    }
    /// <summary>
    /// Dictionary values above this mark special cases; subtracting it yields case numbers 1 to 12,
    /// while plain day offsets stay far below it.
    /// </summary>
    private const int MAXVAL = 65536;

    public static DateTime Doomsday = new DateTime(9999, 12, 31);

    public static string preProcessDate(string text)
    {
        var res = text;
        // The assignment inside the condition compares the previous text with the new pass's
        // output, so the loop ends after the first pass that changes nothing.
        while (res != (res = preProcessDateI(res)))
        {
            text = res;
        }
        return res;
    }

    const string FMT = "dd.MM.yyyy";
    static string preProcessDateI(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        // Rebuilt on every call so that offsets such as Jahresanfang follow today's date; on day
        // 40 Jahresanfang is -39, which lands on 1 January. Keys are tested in enumeration order,
        // so "vorgestern" and "übermorgen" must be replaced before "gestern" and "morgen", which
        // are substrings of them.
        var d = new Dictionary<string, int>()
        {
            { "heute",  0 },
            { "vorgestern", -2 },
            { @"übermorgen", 2 },
            { "morgen", 1 },
            { "gestern", -1 },
            { "nächster\\s+Erster", (NaechsterErster(DateTime.Today) - DateTime.Today).Days },
            { "Jahresanfang", -1 * DateTime.Now.DayOfYear + 1 },
            { "Jahresende",( Neujahr(DateTime.Now.AddYears(1)).AddDays(-1) ).DayOfYear - DateTime.Now.DayOfYear },
            { "in\\s+einem\\s+Monat", 9 + MAXVAL},
            { "vor\\s+einem\\s+Monat", 10 + MAXVAL },
            { @"vor\s+([0-9]{1,3})\s+Monaten", 1 + MAXVAL},
            { @"in\s+([0-9]{1,3})\s+Monaten", 2 + MAXVAL},
            { "in\\s+einer\\s+Woche", 7},
            { "vor\\s+einer\\s+Woche", -7},
            { @"vor\s+([0-9]{1,3})\s+Wochen", 3 + MAXVAL},
            { @"in\s+([0-9]{1,3})\s+Wochen", 4 + MAXVAL},
            { "vor\\s+einem\\s+Tag", -1},
            { "in\\s+einem\\s+Tag", 1},
            { @"vor\s+([0-9]{1,3})\s+Tagen", 5 + MAXVAL},
            { @"in\s+([0-9]{1,3})\s+Tagen", 6 + MAXVAL},
            { "vor\\s+einem\\s+Jahr", 11 + MAXVAL},
            { "in\\s+einem\\s+Jahr", 12 + MAXVAL},
            { @"vor\s+([0-9]{1,3})\s+Jahren", 7 + MAXVAL},
            { @"in\s+([0-9]{1,3})\s+Jahren", 8 + MAXVAL},


        };
        foreach (var key in d.Keys)
        {
            // Each key is used as a regex pattern and matched ignoring case.
            var match = Regex.Match(text, key, RegexOptions.IgnoreCase);
            if (!match.Success) continue;

            if (d[key] > MAXVAL)
            {
                // Only the first match is replaced here; later occurrences are handled by further
                // passes of preProcessDate.
                text = Spezialfall(text, match, d[key] - MAXVAL);
            }
            else
            {
                var newDate = DateTime.Now.Date.AddDays(d[key]);
                // Replaces every occurrence of the phrase with today's date shifted by the offset.
                text = Regex.Replace(text, key, newDate.ToString(FMT), RegexOptions.IgnoreCase);
            }
        }
        // Matches a day.month.year date with -, /, space or . as separators and a year from 1900
        // to 2099, followed by a sign, up to six digits and a unit; "+ 3 Wochen" after a date
        // moves it 21 days ahead.
        var template = @"((0?[1-9]|[12][0-9]|3[01])[- /.](0?[1-9]|1[012])[- /.](19|20)\d\d)\s*(\+|\-)\s*([0-9]{1,6})\s*(Tage|Wochen|Monate|Jahre)";
        var m = Regex.Match(text, template, RegexOptions.IgnoreCase);
        if (m.Success)
        {
            DateTime d1 = DateTime.Parse(m.Groups[1].Value);
            Int32 direction = (m.Groups[5].Value == "-") ? -1 : 1;
            long val = long.Parse(m.Groups[6].Value);
            // The unit is upper-cased because the regex matched it ignoring case.
            switch (m.Groups[7].Value.ToUpper())
            {
                case "TAGE":
                    d1 = d1.AddDays(direction * val);
                    break;
                case "WOCHEN":
                    d1 = d1.AddDays(direction * val * 7);
                    break;
                case "MONATE":
                    // Months and years must be cast to int for AddMonths and AddYears.
                    d1 = d1.AddMonths(direction * (int)val);
                    break;
                case "JAHRE":
                    d1 = d1.AddYears(direction * (int)val);
                    break;
            }
            // string.Replace swaps every identical occurrence of the whole matched expression.
            text = text.Replace(m.Groups[0].Value, d1.ToString(FMT));
        }


        return text;
    }
    /// <summary>
    /// Computes the date for special case Fall; cnt comes from the first capture group when the
    /// pattern has one and stays 0 otherwise. "vor 2 Monaten" arrives as Fall 1 with cnt 2 and
    /// yields today minus two months.
    /// </summary>
    static string Spezialfall(string text, Match m, int Fall)
    {
        var now = DateTime.Now.Date;
        var cnt = 0;
        if (m.Groups.Count > 1) cnt = int.Parse(m.Groups[1].Value);
        var replace = (DateTime d, int cnt) =>
        {
            // Removes the matched span and inserts the formatted date at the same index, leaving
            // the rest of the text untouched.
            text = text.Remove(m.Index, m.Length).Insert(m.Index, d.ToString(FMT));
        };
        // All twelve candidate dates are computed before the lookup; a Fall outside 1 to 12 would
        // throw KeyNotFoundException.
        var faelle = new Dictionary<int, (DateTime date, int cnt)>()
        {
            {  1, (now.AddMonths(-cnt), cnt) },
            {  2, (now.AddMonths(cnt), cnt) },
            {  3, (now.AddDays(-7 * cnt), cnt) },
            {  4, (now.AddDays(7 * cnt), cnt) },
            {  5, (now.AddDays(-1 * cnt), cnt) },
            {  6, (now.AddDays(1 * cnt), cnt) },
            {  7, (now.AddYears(-cnt), cnt) },
            {  8, (now.AddYears(cnt), cnt) },
            {  9, (now.AddMonths(1), cnt) },
            { 10, (now.AddMonths(-1), cnt) },
            { 11, (now.AddYears(-1), cnt) },
            { 12, (now.AddYears(1), cnt) },
        };
        replace(faelle[Fall].date, faelle[Fall].cnt);
        return text;
    }
    /// <summary>
    /// Uses the invariant culture and no styles, so the string must match the format exactly.
    /// </summary>
    public static bool TryParseExacti(this string dateString, string format, out DateTime result)
    {
        return DateTime.TryParseExact(dateString, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result);
    }

}
