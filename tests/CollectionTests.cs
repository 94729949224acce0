/*
 * Pins down by example what the NORDEREN.Collections helpers return: writes into a DataSet along
 * relation paths, dictionary and sequence extensions, the path tree Suchbaum and the two-way map
 * Symmap, including which calls throw.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using NORDEREN.Collections;
using Xunit;

namespace NORDEREN.Tests;

public class CollectionTests
{
    [Fact]
    public void DataSetInsertHelper_schreibt_entlang_einer_Relation()
    {
        var ds = new DataSet();
        var kunde = ds.Tables.Add("Kunde");
        kunde.Columns.Add("Kunde_Id", typeof(int));
        kunde.Columns.Add("Name");
        var adresse = ds.Tables.Add("Adresse");
        adresse.Columns.Add("Ort");
        adresse.Columns.Add("Kunde_Id", typeof(int));
        ds.Relations.Add("Kunde_Adresse", kunde.Columns["Kunde_Id"], adresse.Columns["Kunde_Id"]);

        DataSetInsertHelper.AddValue(ds, "Kunde.Adresse.Ort", "Bremen");
        // Anna is expected on the parent of the Adresse row made by the call before, so this
        // second call writes into that existing Kunde row instead of adding another.
        DataSetInsertHelper.AddValue(ds, "Kunde.Name", "Anna");
        Assert.Equal("Bremen", adresse.Rows[0]["Ort"]);
        Assert.Equal("Anna", adresse.Rows[0].GetParentRow("Kunde_Adresse")["Name"]);
        Assert.Throws<FormatException>(() => DataSetInsertHelper.AddValue(ds, "Kunde.Kunde_Id", "x"));
    }

    [Fact]
    public void Dictionary_Helfer()
    {
        var d = new Dictionary<string, int> { ["a"] = 1, ["b"] = 2 };
        Assert.Equal(1, d.Extract("a"));
        Assert.False(d.ContainsKey("a"));
        Assert.Throws<KeyNotFoundException>(() => d.Extract("a"));

        IDictionary h = new Hashtable { ["a"] = 1 };
        // Trace for h: Overwrite turns a from 1 to 2, Noverwrite and Coalesce leave a at 2, and
        // Coalesce fills b with 3 because the Noverwrite before stored no non-null value there.
        h.Overwrite("a", 2);
        h.Noverwrite("a", null);
        h.Noverwrite("b", null);
        h.Coalesce("b", 3);
        h.Coalesce("a", 9);
        Assert.Equal(2, h["a"]);
        Assert.Equal(3, h["b"]);
        Assert.Equal(3L, h.Get<long>("b"));
        Assert.Equal(7, h.Get("fehlt", 7));
        Assert.Throws<ArgumentNullException>(() => ((IDictionary)null).Overwrite("a", 1));

        var l = ListDictionaryHelper.Create(["x", "y"], [1, 2]);
        // Without arguments the pairs are joined as k=v with '&'; the overload takes the pair
        // separator first, then the one between key and value.
        Assert.Equal("x=1&y=2", l.Concatenate());
        Assert.Equal("x: 1|y: 2", l.Concatenate("|", ": "));
        Assert.Equal("2", l.ToNameValueCollection()["y"]);
        var t = l.AsTable("Schluessel", "Wert");
        Assert.Equal(["x", "y"], t.Rows.Cast<DataRow>().Select(r => r["Schluessel"]));
        Assert.Equal(typeof(int), t.Columns["Wert"].DataType);
        Assert.Throws<ArgumentException>(() => ListDictionaryHelper.Create(["x"], []));
        Assert.Null(ListDictionaryHelper.Create(null, []));
        new ListDictionaryHelper(l).Delete("x");
        new IDictionaryHelper(h).Delete("a");
        Assert.Equal(["y"], l.Keys.Cast<string>());
        Assert.False(h.Contains("a"));
        Assert.Equal("v", ListDictionaryHelper.Create("k", "v")["k"]);

        Assert.Equal("b", new Dictionary<string, int> { ["a"] = 1, ["b"] = 2 }.Invert()[2]);
        var doppelt = new Dictionary<string, int> { ["a"] = 1, ["b"] = 1 };
        // Two keys share the value 1, so Invert throws unless the flag allows it; then the first
        // key, a, is kept.
        Assert.Throws<ArgumentException>(() => doppelt.Invert());
        Assert.Equal("a", doppelt.Invert(true)[1]);

        var datei = Path.GetTempFileName();
        var tab = new DataTable();
        tab.Columns.Add("N");
        tab.Rows.Add("z");
        new ListDictionary { ["k"] = "v", ["t"] = tab }.save(datei);
        // A DataTable entry is written as a header line and one line per row, each cell followed
        // by a space; a plain entry as key: value.
        Assert.Equal(["k: v", "N ", "z "], File.ReadAllLines(datei));
        File.Delete(datei);
    }

    [Fact]
    public void Sequenz_Helfer()
    {
        int[] arr = [5, 3, 9, 1, 3];
        // qSort only sees an index getter, an index setter and the length, so it sorts arr in
        // place.
        IEnumerableEx.qSort(i => arr[i], (i, v) => arr[i] = v, arr.Length);
        Assert.Equal([1, 3, 3, 5, 9], arr);
        Assert.True(arr.IsOrdered());
        Assert.False(new[] { 2, 1 }.IsOrdered());
        Assert.Equal([1, 2, 3], new[] { 3, 1, 3, 2, 1 }.RemoveDuplicates());
        Assert.True(arr.ContainsAll(1, 9));
        Assert.False(arr.ContainsAll(1, 7));
        Assert.True(arr.ContainsAny(7, 9));
        Assert.False(arr.ContainsAny(7));
        Assert.Equal("[a],[b]", new[] { "a", null, "b" }.Concatenate(",", "[", "]"));
        // With both flags set, " a" and "b " are trimmed to a and b; with the flag false, a null
        // element throws.
        Assert.Equal("a;b", IEnumerableHelper.Concatenate(new[] { " a", "b " }, ";", "", "", true, true));
        Assert.Throws<InvalidOperationException>(() => IEnumerableHelper.Concatenate(new[] { "a", null }, ",", false));
        Assert.Equal("a,b", new[] { "a", "b" }.Concatenate((e, letztes) => e + (letztes ? "" : ",")));
        // Conversion stops at the first failure when the flag is true: "1" converts, "x" does not,
        // so "3" is never reached and only 1 is returned.
        Assert.Equal([1], new[] { "1", "x", "3" }.Convert<string, int>(true));
        Assert.Throws<FormatException>(() => new[] { "x" }.Convert<string, int>());
        Assert.Equal([1, 2, 3], new[] { 1, 2, 2 }.Union(2, 3));
        Assert.True(new object[] { "a", "b" }.OfType<object, string>());
        Assert.True(new ArrayList { 1, 2 }.Contains<int>(x => x > 1));
        Assert.Equal([1], new[] { 1, 1, 2 }.Except(2));
        Assert.Equal(new Dictionary<string, string> { ["k1"] = "v1", ["k2"] = "v2" }, new[] { "k1", "v1", "k2", "v2" }.ToDictionary());
        // ToDictionary reads key, value, key, value; ToDictionary2 reads all keys first and then
        // the values in the same order.
        Assert.Equal(new Dictionary<string, string> { ["k1"] = "v1", ["k2"] = "v2" }, new[] { "k1", "k2", "v1", "v2" }.ToDictionary2());
        Assert.Throws<ArgumentException>(() => new[] { "k", "v", "x" }.ToDictionary());
        // a and b occur twice each and null once; b, the first of the tied values, is expected.
        Assert.Equal("b", new[] { "b", "a", null, "a", "b" }.MostFrequent());
        Assert.Null(new string[0].MostFrequent());
        ICollection<int> menge = new HashSet<int> { 1, 2, 3 };
        menge.RemoveAll(x => x > 1);
        menge.Toggle(1);
        menge.Toggle(4);
        Assert.Equal([4], menge);
        Assert.Equal([2], new[] { "a", null, "bb" }.SelectNotNull(s => s?.Length > 1 ? (int?)s.Length : null));
        Assert.Contains(new[] { 1, 2 }.Draw(), new[] { 1, 2 });
        var liste = new List<int> { 1, 2 };
        var schnappschuss = liste.ToSnapshot();
        liste.Add(3);
        Assert.Equal([1, 2], schnappschuss);
        var l1 = new List<int> { 3, 1, 2, 1 };
        // Every 1 is removed, leaving 3, 2; UnionEx then merges 5 and 4 and the list ends sorted
        // as 2, 3, 4, 5.
        ListEx.RemoveAll(l1, 1);
        l1.UnionEx([5, 4], Comparer<int>.Default);
        Assert.Equal([2, 3, 4, 5], l1);
        Assert.Equal([1, 3, 2, 2], new[] { 3, 1 }.UnionEx([2, 2, 3], Comparer<int>.Default));
    }

    [Fact]
    public void Suchbaum_Add_Contains_Remove()
    {
        var baum = new Suchbaum<char>(' ');
        baum.Add(['a', 'b', 'c']);
        baum.Add(['a', 'd']);
        Assert.True(baum.Contains(['a', 'b']));
        Assert.False(baum.Contains(['a', 'c']));
        Assert.Null(baum.LeafOf(['x']));
        // Removing a-b drops its whole subtree, a-b-c included; removing the unknown path x-y is
        // expected not to throw.
        baum.Remove(['a', 'b']);
        baum.Remove(['x', 'y']);
        Assert.False(baum.Contains(['a', 'b', 'c']));
        Assert.False(baum.Contains(['a', 'b']));
        Assert.True(baum.Contains(['a', 'd']));
    }

    [Fact]
    public void Symmap_in_beide_Richtungen()
    {
        var m = new Symmap<string, int>(new Dictionary<string, int> { ["eins"] = 1, ["zwei"] = 2 });
        Assert.Equal(2, m["zwei"]);
        Assert.Equal("eins", m[1]);
        // For a map from object to string the constructor throws, even for an empty dictionary.
        Assert.Throws<InvalidOperationException>(() => new Symmap<object, string>(new Dictionary<object, string>()));
    }
}
