/*
 * Checks that JsonHelper reports field differences between two JSON texts, both as Difference
 * records and as German sentences. Alt and Neu differ by a changed value, a removed key, an extra
 * array element, an added key and a changed type.
 */
using GARTETO.Types;
using NORDEREN.Formatting;
using Xunit;

namespace NORDEREN.Tests;

public class JsonHelperTests
{
    const string Alt = """{"a":1,"b":"x","c":[1,2],"e":"s"}""";
    const string Neu = """{"a":2,"c":[1,2,3],"d":"neu","e":5}""";

    [Fact]
    public void CompareJsonStrings_findet_alle_Unterschiede()
    {
        // Sorted by field name, because the order of the comparison itself is not asserted.
        var diffs = JsonHelper.CompareJsonStrings(Alt, Neu).OrderBy(d => d.FieldName).ToList();
        // A changed value carries DiffOp.None with both values; array elements are named with
        // their index, as c[2]; a type change reports the JSON kinds instead of the values.
        Assert.Equal(
        [
            new Difference("a", "1", "2", DiffOp.None),
            new Difference("b", "x", null, DiffOp.Deleted),
            new Difference("c[2]", null, "3", DiffOp.Set),
            new Difference("d", null, "neu", DiffOp.Set),
            new Difference("e", "String", "Number", DiffOp.TypeMismatch),
        ], diffs);
        Assert.Empty(JsonHelper.CompareJsonStrings(Alt, Alt));
        // A field holding this date string on one side and missing on the other yields no
        // difference.
        Assert.Empty(JsonHelper.CompareJsonStrings("""{"d":"1899-12-30T00:00:00"}""", "{}"));
    }

    [Fact]
    public void CompareJsonStringsInfo_beschreibt_die_Unterschiede()
    {
        Assert.Equal(
            ["a: 1 != 2", "b gelöscht", "c[2] gesetzt auf 3", "d gesetzt auf neu", "e: Unterschiedliche Typen (String != Number)"],
            JsonHelper.CompareJsonStringsInfo(Alt, Neu).Order());
    }
}
