using System.Collections.Specialized;
using System.Globalization;
using System.Xml;
using NORDEREN.Collections;
using Xunit;

namespace NORDEREN.Tests;

public class XmlHelperTests
{
    static XmlHelper Helper(string xml)
    {
        var doc = new XmlDocument();
        doc.LoadXml(xml);
        return new XmlHelper { XML = doc };
    }

    [Fact]
    public void GetDecimal_liest_beide_Schreibweisen()
    {
        var x = Helper("<r><a>1.234,5</a><b>12.5</b></r>");
        Assert.Equal(1234.5m, x.GetDecimal("/r/a"));
        Assert.Equal(12.5m, x.GetDecimal("/r/b"));
        Assert.Throws<ArgumentException>(() => x.GetDecimal("/r/fehlt"));
    }

    [Fact]
    public void AddLD_formatiert_Zahlen_und_Daten()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var x = Helper("<r b='12.5'><c>01.02.2026</c><d>Text</d></r>");
        var ld = new ListDictionary();
        x.AddLD("/r/@b", ld, "B", "0.00");
        x.AddLD("/r/c", ld, "C", "yyyy-MM-dd");
        x.AddLD("/r/d", ld, "D", "0.00");
        x.AddLD("/r/d", ld, "D", "0");
        Assert.Equal("12,50", ld["B"]);
        Assert.Equal("2026-02-01", ld["C"]);
        Assert.Equal("Text", ld["D"]);
        Assert.Throws<NotFoundException>(() => x.AddLD("/r/z", ld, "Z", "0"));
    }
}
