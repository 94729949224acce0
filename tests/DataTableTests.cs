/*
 * Pins down by example the NORDEREN helpers for DataTable, DataRow and DataColumn, XML DataSets,
 * BulkInsert's connection checks, TestHelper's callbacks, some math and reflection. Tests take a
 * fresh Tabelle() because several asserts remove rows, and the static TestHelper callbacks are
 * reset in finally so later tests run the real calls.
 */
using System.Data;
using System.Globalization;
using Microsoft.Data.Sqlite;
using NORDEREN.DB;
using NORDEREN.DB.Test;
using NORDEREN.Mathematik;
using NORDEREN.Sys;
using Xunit;
using Reflexion = NORDEREN.Reflection.Reflection;

namespace NORDEREN.Tests;

public class DataTableTests
{
    public class Zeile
    {
        public string Name { get; set; }
        public int? Nr { get; set; }
    }

    static DataTable Tabelle()
    {
        var dt = new DataTable();
        // The second row's Name holds quotes and its Nr is null, to test CSV escaping and null
        // handling.
        dt.CreateFromList(new List<Zeile> { new() { Name = "Anna", Nr = 1 }, new() { Name = "Ben \"B\"", Nr = null }, new() { Name = "Anna", Nr = 3 } });
        return dt;
    }

    [Fact]
    public void DataTable_Erzeugen_Exportieren_und_Lesen()
    {
        var dt = Tabelle();
        Assert.Equal(typeof(int), dt.Columns["Nr"].DataType);
        Assert.Equal([1, null, 3], dt.ToObjects<Zeile>().Select(z => z.Nr));

        var ms = new MemoryStream();
        dt.SaveCsv(ms);
        // Header first, ';' between cells, text quoted with inner quotes doubled, numbers bare and
        // null as nothing; a leading BOM and the line endings are normalized before comparing.
        Assert.Equal("Name;Nr\n\"Anna\";1\n\"Ben \"\"B\"\"\";\n\"Anna\";3\n", System.Text.Encoding.UTF8.GetString(ms.ToArray()).TrimStart('\uFEFF').ReplaceLineEndings("\n"));
        // Without a stream SaveCsv returns a file path; "nr" matches the column Nr regardless of
        // case, an empty Header leaves out the header line and AllowRow drops the row with the
        // null.
        var datei = dt.SaveCsv(AllowedColumns: ["nr"], Header: "", AllowRow: r => !r.IsNull("Nr"));
        Assert.Equal(["1", "3"], File.ReadAllLines(datei).Select(z => z.TrimStart('\uFEFF')));
        File.Delete(datei);
        ms = new MemoryStream();
        dt.SaveCsv(ms, AllowedColumns: ["name"]);
        Assert.Equal("Name\n\"Anna\"\n\"Ben \"\"B\"\"\"\n\"Anna\"\n", System.Text.Encoding.UTF8.GetString(ms.ToArray()).TrimStart('\uFEFF').ReplaceLineEndings("\n"));
        var zahlen = new DataTable();
        zahlen.CreateFromList(new List<int> { 4, 5 });
        Assert.Equal([4, 5], zahlen.AsList<int>());

        // Unknown column names are ignored and a null cell gives an empty td; with no known column
        // the result is empty.
        Assert.Equal("<table><tr><th>Nr</th></tr><tr><td>1</td></tr><tr><td></td></tr><tr><td>3</td></tr></table>", dt.AsHtml(["Nr", "fehlt"]));
        Assert.Equal("", dt.AsHtml(["fehlt"]));

        Assert.Equal([("Anna", (int?)1), ("Ben \"B\"", null), ("Anna", 3)], dt.AsTupleList<(string, int?)>());
        // Tuple elements map to columns by position, so three elements against two columns throw.
        Assert.Throws<InvalidOperationException>(() => dt.AsTupleList<(string, int, int)>());
        Assert.Equal(["Anna", "Ben \"B\"", "Anna"], dt.AsList<string>());
        Assert.Equal([1, 3], dt.AsList<int>("Nr"));
        // Returns the number of rows removed; dt keeps only the two Anna rows from here on.
        Assert.Equal(1, dt.RemoveRows(r => r.IsNull("Nr")));
        // Both rows have the key Anna: with the flag the first value, 1, is kept; with explicit
        // columns and no flag the duplicate throws.
        Assert.Equal(new Dictionary<string, int> { ["Anna"] = 1 }, dt.AsDictionary<string, int>(true));
        Assert.Throws<ArgumentException>(() => dt.AsDictionary<string, int>("Name", "Nr"));
        Assert.Equal(2, Tabelle().RemoveDuplicates("Name").Rows.Count);
        Assert.Equal(new Dictionary<string, string> { ["Name"] = "Anna", ["Nr"] = "3" }, dt.Ceiling<string>(1));
        Assert.Throws<ArgumentOutOfRangeException>(() => dt.Ceiling<string>(5));
    }

    [Fact]
    public void DataRow_und_DataColumn_Helfer()
    {
        var dt = Tabelle();
        var r = dt.Rows[1];
        Assert.Equal("Ben \"B\"", r.fs("Name"));
        Assert.Null(r.Get<int?>("Nr"));
        Assert.Equal(3m, dt.Rows[2].fd("Nr"));
        // The 3 in Nr becomes DayOfWeek value 3, Wednesday.
        Assert.Equal(DayOfWeek.Wednesday, dt.Rows[2].Get<DayOfWeek>("Nr"));
        Assert.Equal(-1, r.Get("fehlt", -1));
        // With several names the first column that exists is read, and null falls back to the
        // default: -1 for this row, 3 for the row in the next line.
        Assert.Equal(-1, r.Get<int?>(-1, "fehlt", "Nr"));
        Assert.Equal(3, dt.Rows[2].Get<int?>(-1, "fehlt", "Nr"));
        var ex = Assert.Throws<ArgumentException>(() => r.Get<string>("fehlt"));
        Assert.Contains("fehlt", ex.Message);
        Assert.Equal("Anna", dt.Rows[0].Get());
        Assert.True(r.OneIsEmpty("Name", "Nr"));
        Assert.True(r.ContainsColumns("Name", "", null));
        Assert.False(dt.Columns.Contains("Name", "fehlt"));
        Assert.Equal(3, dt.Rows[2].GetConv<int>()("Nr"));
        // The Name cell is DBNull and comes back as 0, the default of int.
        Assert.Equal(new Dictionary<string, int> { ["Name"] = 0, ["Nr"] = 0 }, new DataTable { Columns = { { "Name", typeof(int) }, { "Nr", typeof(int) } } }.Rows.Add(DBNull.Value, 0).Ceiling<int>());
        // With the flag a null reads as 0 instead of being skipped; read by column index 1 the
        // null is skipped again.
        Assert.Equal([1, 0, 3], dt.Columns["Nr"].AsList<int>(true));
        Assert.Equal([1, 3], dt.AsList<int>(1));
    }

    [Fact]
    public void DataSetEx_aus_XML_Text_und_Datei()
    {
        const string xml = "<Kunden><Kunde><Name>Anna</Name></Kunde><Kunde><Name>Ben</Name></Kunde></Kunden>";
        DataSetEx ds = xml;
        Assert.Equal(["Anna", "Ben"], ds.Tables["Kunde"].AsList<string>("Name"));
        var datei = Path.GetTempFileName();
        File.WriteAllText(datei, xml);
        Assert.Equal(2, DataSetEx.ReadDataSet(datei).Tables["Kunde"].Rows.Count);
        File.Delete(datei);
    }

    [Fact]
    public async Task BulkInsert_lehnt_andere_Verbindungen_ab()
    {
        using var con = new SqliteConnection("Data Source=:memory:");
        // Only SqlClient connections are accepted: SQLite gives an Exception with this text
        // synchronously and NotSupportedException asynchronously, and an SqlClient connection with
        // a transaction of another connection gives ArgumentException.
        var ex = Assert.Throws<Exception>(() => Tabelle().BulkInsert(con, "Ziel"));
        Assert.Equal("BulkInsert funktioniert nur für System.Data.SqlClient und Microsoft.Data.SqlClient!", ex.Message);
        await Assert.ThrowsAsync<NotSupportedException>(() => Tabelle().BulkInsertAsync(con, "Ziel", null, 30));
        con.Open();
        using var fremd = con.BeginTransaction();
        using var ms = new Microsoft.Data.SqlClient.SqlConnection();
        await Assert.ThrowsAsync<ArgumentException>(() => Tabelle().BulkInsertAsync(ms, "Ziel", fremd, 30));
    }

    [Fact]
    public void DbProviderFactory_baut_Command_und_Adapter()
    {
        var f = Microsoft.Data.SqlClient.SqlClientFactory.Instance;
        var cmd = f.CreateCommand("SELECT 1");
        Assert.Equal("SELECT 1", cmd.CommandText);
        Assert.Same(cmd, f.CreateDataAdapter(cmd).SelectCommand);
    }

    [Fact]
    public void TestHelper_leitet_Aufrufe_um()
    {
        var aufrufe = new List<string>();
        IDbConnection con = new SqliteConnection();
        try
        {
            // Without callbacks the call runs against the connection; once they are set, both
            // calls only record their SQL and parameters, and Fill returns the table the callback
            // builds.
            Assert.Empty(con.Fill("SELECT 1", (IDbTransaction)null).Rows);
            TestHelper.ExecuteNonQueryExCallback = (c, sql, t, p) => aufrufe.Add(sql + string.Join(",", p));
            TestHelper.FillCallback = (c, sql, t, p) => { aufrufe.Add(sql); return Tabelle(); };
            con.ExecuteNonQueryEx("DELETE", null, 1, 2);
            Assert.Equal(3, con.Fill("SELECT", (IDbTransaction)null).Rows.Count);
            Assert.Equal(["DELETE1,2", "SELECT"], aufrufe);
        }
        finally
        {
            TestHelper.ExecuteNonQueryExCallback = null;
            TestHelper.FillCallback = null;
        }
    }

    [Fact]
    public void Mathematik()
    {
        // 4+7+2 = 13; a negative number yields 0.
        Assert.Equal(13, NORDEREN.Mathematik.Math.CrossFoot(472));
        Assert.Equal(0, NORDEREN.Mathematik.Math.CrossFoot(-5));
        Assert.Equal(6, NORDEREN.Mathematik.Math.Sum(new[] { 1, 2, 3 }));
        Assert.Equal(1, NORDEREN.Mathematik.Math.MainLog(new[] { 5, 30, 70 }));
        Assert.Equal(0, NORDEREN.Mathematik.Math.MainLog(new int[0]));
        Assert.Equal(2, NORDEREN.Mathematik.Math.Modus<int, int>([1, 2, 2, 3], v => v));
    }

    public class Daten
    {
        public long Feld;
        public DayOfWeek? Tag;
        public int Zahl { get; set; }
        public DateTime Datum { get; set; } = new(2026, 12, 18);
        public decimal Betrag { get; set; } = 1234.5m;
        public string Leer { get; set; }
    }

    [Fact]
    public void Reflection_liest_und_schreibt_Member()
    {
        var d = new Daten();
        var felder = typeof(Daten);
        // The int 5 is converted for the long field and 1 to DayOfWeek? Monday; DBNull leaves Zahl
        // at 7.
        Reflexion.SetDataMember(d, felder.GetField("Feld"), 5);
        Reflexion.SetDataMember(d, felder.GetProperty("Zahl"), 7);
        Reflexion.SetDataMember(d, felder.GetProperty("Zahl"), DBNull.Value);
        Reflexion.SetDataMember(d, felder.GetField("Tag"), 1);
        Assert.Equal(5L, d.Feld);
        Assert.Equal(DayOfWeek.Monday, d.Tag);
        Assert.Equal(7, felder.GetProperty("Zahl").GetValue(d));
        // A value that cannot be converted throws BJException with the member's name in the
        // message; a method passed as member throws as well.
        var ex = Assert.Throws<BJException>(() => Reflexion.SetDataMember(d, felder.GetProperty("Zahl"), "x"));
        Assert.Equal("Fehler beim Verarbeiten von Zahl", ex.Message);
        Assert.Throws<BJException>(() => Reflexion.SetDataMember(d, felder.GetMethod("ToString"), 1));

        Assert.Equal(["Feld", "Tag", "Zahl", "Datum", "Betrag", "Leer"], Reflexion.GetDataMembers(felder).Select(m => m.Name));
        var daten = Reflexion.getData(d);
        Assert.Equal(5L, daten["Feld"]);
        Assert.Null(daten["Leer"]);
        Assert.Null(Reflexion.getData(null));

        var werte = Reflexion.ExtractValues(d);
        Assert.Equal("18.12.2026", werte["Datum"]);
        // Without a culture the expected texts are German, with \s allowing the space before €;
        // the null Leer is left out, and the invariant culture gives the currency sign ¤.
        Assert.Matches("^1\\.234,50\\s€$", werte["Betrag"]);
        Assert.False(werte.ContainsKey("Leer"));
        Assert.Equal("¤1,234.50", Reflexion.ExtractValues(d, CultureInfo.InvariantCulture)["Betrag"]);
    }
}
