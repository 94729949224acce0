// A short tour of the library: each line calls one of its jobs on the input given here or on the
// command line and prints what comes back.
using NORDEREN.Chronos;
using NORDEREN.Collections;
using NORDEREN.DB;
using NORDEREN.Formatting;
using NORDEREN.Net;
using NORDEREN.Net.Tel;

// The library reads and writes German dates and numbers.
System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");

var datum = args.Length > 0 ? string.Join(" ", args) : "heute + 3 Tage";
Console.WriteLine($"preProcessDate(\"{datum}\") = {DateTools.preProcessDate(datum)}");

var z = new Zeitraum(new DateTime(2026, 1, 1), new DateTime(2026, 3, 31));
var schnitt = z.Intersect(new Zeitraum(new DateTime(2026, 3, 1), new DateTime(2026, 6, 30)));
Console.WriteLine($"Schnitt Q1 und März-Juni: {schnitt.Beginn:dd.MM.yyyy} - {schnitt.Ende:dd.MM.yyyy}");

foreach (var info in JsonHelper.CompareJsonStringsInfo("""{"Name":"Anna","Ort":"Bremen"}""", """{"Name":"Anna","Ort":"Kiel","Plz":"24103"}"""))
    Console.WriteLine($"JSON: {info}");

var q = new Query("SELECT * FROM Kunde WHERE 1=1");
q.addString("Name", "Mül", Query.Match.Left);
q.addBereich("Nr", "100-200");
Console.WriteLine($"Query: {q.Expanded}");

Console.WriteLine("HTML: " + "<div><p class='frei'>ok</p><script>x()</script></div>".RemoveBlacklistedFragments("script"));
Console.WriteLine($"E.164: {Phone.ToE164("0171 1234567")}");
Console.WriteLine($"Sortiert: {new[] { 3, 1, 2, 3 }.RemoveDuplicates().Concatenate(", ")}");
