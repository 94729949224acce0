/*
 * Runs Query filters against an in-memory SQLite table of four customers and compares the numbers
 * it returns. Each filter text becomes a condition on the base statement, and blank filters add
 * none.
 */
using System.Data;
using Microsoft.Data.Sqlite;
using NORDEREN.DB;
using Xunit;

namespace NORDEREN.Tests;

public class QueryTests
{
    static SqliteConnection Datenbank()
    {
        // An in-memory database lives only while this connection is open, so Nummern executes the
        // query before disposing it.
        var con = new SqliteConnection("Data Source=:memory:");
        con.Open();
        using var cmd = con.CreateCommand();
        cmd.CommandText = "CREATE TABLE Kunde (Nr INTEGER, Name TEXT);" +
            "INSERT INTO Kunde VALUES (1, 'Abel'), (2, 'Babette'), (3, 'Cab'), (4, 'Dora');";
        cmd.ExecuteNonQuery();
        return con;
    }

    static List<long> Nummern(Action<Query> filter)
    {
        using var con = Datenbank();
        var q = new Query("SELECT Nr FROM Kunde WHERE 1=1");
        filter(q);
        // Sorted, since the statement has no ORDER BY.
        return q.Execute(con).AsList<long>("Nr").Order().ToList();
    }

    [Fact]
    public void Execute_liefert_die_gefilterten_Zeilen()
    {
        // Filters combine with AND: A* and Dora match Abel and Dora by name, and 1-4 together with
        // 1, 4, 7 keeps 1 and 4.
        Assert.Equal([1, 4], Nummern(q => { q.addMenge("Name", "A*,Dora"); q.addBereich("Nr", "1-4"); q.addNummern("Nr", "1, 4, 7"); }));
        // Spaces after the commas are ignored.
        Assert.Equal([2, 4], Nummern(q => q.addMenge("Name", "Babette, Dora")));
    }

    [Fact]
    public void addString_vergleicht_je_nach_Match()
    {
        // Without a Match value the text is used as given, wildcards included.
        Assert.Equal([3], Nummern(q => q.addString("Name", "%Cab%")));
        Assert.Equal([1], Nummern(q => q.addString("Name", "Ab", Query.Match.Left)));
        Assert.Equal([3], Nummern(q => q.addString("Name", "ab", Query.Match.Right)));
        // Left matches the start, Right the end, Exists anywhere; "abe" finds Abel and Babette, so
        // case is ignored here.
        Assert.Equal([1, 2], Nummern(q => q.addString("Name", "abe", Query.Match.Exists)));
    }

    [Fact]
    public void addBereich_mit_offenem_Ende_und_leere_Werte()
    {
        // "-2" means up to 2, "3-" means 3 and above, and a single value means exactly that value.
        Assert.Equal([1, 2], Nummern(q => q.addBereich("Nr", "-2")));
        Assert.Equal([3, 4], Nummern(q => q.addBereich("Nr", "3-")));
        Assert.Equal([2], Nummern(q => q.addBereich("Nr", "2")));
        var leer = new Query("SELECT Nr FROM Kunde WHERE 1=1");
        leer.addString("Name", " ");
        leer.addMenge("Name", "");
        leer.addBereich("Nr", " ");
        // Blank inputs leave the statement text unchanged.
        Assert.Equal("SELECT Nr FROM Kunde WHERE 1=1", leer.Expanded);
    }
}
