/*
 * Checks how XmlHelper reads, formats and writes values by XPath, its static helpers for pretty
 * printing, namespace removal and serialization, and the Remove extension on XmlElement.
 */
using System.Collections.Specialized;
using System.Globalization;
using System.Xml;
using NORDEREN.Collections;
using Xunit;

namespace NORDEREN.Tests;

public class XmlHelperTests
{
    /// <summary>
    /// Wraps a parsed document in an XmlHelper through its XML property.
    /// </summary>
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
        // German notation, with a dot for grouping and a decimal comma, is read as well as the
        // invariant 12.5.
        Assert.Equal(1234.5m, x.GetDecimal("/r/a"));
        Assert.Equal(12.5m, x.GetDecimal("/r/b"));
        // A path with no node throws ArgumentException.
        Assert.Throws<ArgumentException>(() => x.GetDecimal("/r/fehlt"));
    }

    [Fact]
    public void AddLD_formatiert_Zahlen_und_Daten()
    {
        // Sets the thread culture so that numbers are formatted with a decimal comma.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var x = Helper("<r b='12.5'><c>01.02.2026</c><d>Text</d></r>");
        var ld = new ListDictionary();
        // Numbers take the given pattern, so 12.5 becomes 12,50; a date is reformatted, 01.02.2026
        // to 2026-02-01; text that is neither keeps its value.
        x.AddLD("/r/@b", ld, "B", "0.00");
        x.AddLD("/r/c", ld, "C", "yyyy-MM-dd");
        x.AddLD("/r/d", ld, "D", "0.00");
        // Writing the same key again does not throw.
        x.AddLD("/r/d", ld, "D", "0");
        Assert.Equal("12,50", ld["B"]);
        Assert.Equal("2026-02-01", ld["C"]);
        Assert.Equal("Text", ld["D"]);
        // A missing node throws NotFoundException here, unlike GetDecimal.
        Assert.Throws<NotFoundException>(() => x.AddLD("/r/z", ld, "Z", "0"));
    }
}

public class XmlHelperWeitereTests
{
    public class Person
    {
        public string Name { get; set; }
    }

    [Fact]
    public void AddValue_GetValue_und_Textfunktionen()
    {
        var doc = new XmlDocument();
        doc.LoadXml("<r><a x='1'>alt</a><b/></r>");
        var x = new XmlHelper { XML = doc };
        x.AddValue("/r/a", "neu");
        // When the last step names an attribute of the element, here x on a, that attribute is
        // set.
        x.AddValue("/r/a/x", "2");
        x.AddValue("/r/b", "");
        Assert.Equal("neu", x.GetValue("/r/a").InnerText);
        Assert.Equal("2", XmlHelper.GetValue(doc, "/r/a/@x", null).Value);
        // A last step naming neither a child nor an attribute throws, and so does a missing
        // parent.
        Assert.Throws<NotFoundException>(() => x.AddValue("/r/a/y", "3"));
        Assert.Throws<NotFoundException>(() => x.AddValue("/r/c/d", "3"));
        // The static GetValue returns null for a null document.
        Assert.Null(XmlHelper.GetValue(null, "/r", null));
        doc.LoadXml("<n:r xmlns:n='urn:x'><n:a x='1'/></n:r>");
        var nsm = new XmlNamespaceManager(doc.NameTable);
        nsm.AddNamespace("n", "urn:x");
        // With a namespace manager the prefixed steps resolve, and the unprefixed last step still
        // sets attribute x.
        XmlHelper.AddValue(doc, "/n:r/n:a/x", "2", nsm);
        Assert.Equal("2", doc.DocumentElement.FirstChild.Attributes["x"].Value);

        // Line endings are normalized on both sides so the check holds on any platform;
        // indentation is two spaces.
        Assert.Equal("<r>\r\n  <a>1</a>\r\n</r>".ReplaceLineEndings(), XmlHelper.PrettyPrint("<r><a>1</a></r>", false).ReplaceLineEndings());
        // With true, malformed input comes back unchanged instead of throwing.
        Assert.Equal("<kaputt", XmlHelper.PrettyPrint("<kaputt", true));
        // Prefixes and xmlns declarations are dropped; the root's attribute a goes too, while c on
        // b stays.
        Assert.Equal("<r>\n  <b c=\"1\">2</b>\n</r>".ReplaceLineEndings(),
            XmlHelper.RemoveAllNamespaces("<n:r xmlns:n='urn:x' a='1'><n:b c='1'>2</n:b></n:r>").ReplaceLineEndings());

        var datei = Path.GetTempFileName();
        // Writes the serialized object to the file and returns the same text.
        var xml = XmlHelper.Serialize(datei, new Person { Name = "Anna" }, false);
        Assert.Contains("<Name>Anna</Name>", xml);
        Assert.Equal(xml, File.ReadAllText(datei));
        File.Delete(datei);
    }

    [Fact]
    public void XmlExtension_Remove_entfernt_Elemente_und_Attribute()
    {
        var doc = new XmlDocument();
        doc.LoadXml("<r a='1' b='2'><a/><b/><a/></r>");
        var r = doc.DocumentElement;
        // Removes attribute a and only the first child element a; the second <a /> remains.
        r.Remove(["a"], XmlExtension.RemoveType.ElementsAndAttributes);
        Assert.Equal("<r b=\"2\"><b /><a /></r>", r.OuterXml);
        // Attributes mode removes attribute b but keeps the child element b; a name that is absent
        // changes nothing.
        r.Remove(["b"], XmlExtension.RemoveType.Attributes);
        r.Remove(["fehlt"], XmlExtension.RemoveType.Elements);
        Assert.Equal("<r><b /><a /></r>", r.OuterXml);
    }
}
