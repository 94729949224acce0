/*
 * XmlHelper reads and writes single values in an XML document by XPath. Static methods take the
 * document and an optional namespace manager; instance methods pass the XML and NSM properties to
 * them, so XML must be set first. Values are only written into nodes or attributes that already
 * exist. Further static helpers indent XML text, serialize objects with XmlSerializer, and rebuild
 * XML without namespaces.
 */
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using NORDEREN.Formatting;

namespace NORDEREN.Collections;

public abstract class DataHelper
{
}

[Serializable]
public class NodeNotFoundException(string message) : Exception(message)
{
}

public class XmlHelper : DataHelper
{
    private XmlNamespaceManager? nsm;

    private XmlDocument? xml;

    public XmlNamespaceManager? NSM
    {
        get { return nsm; }
        set { nsm = value; }
    }

    public XmlDocument? XML
    {
        get { return xml; }
        set { xml = value; }
    }

    public static void AddValue(XmlDocument xml, string Ziel, string Wert, XmlNamespaceManager? nsm)
    {
        XmlNode? target;
        if (nsm != null)
            target = xml.SelectSingleNode(Ziel, nsm);
        else
            target = xml.SelectSingleNode(Ziel);

        if (target != null)
            target.InnerText = Wert;
        else
        {
            // When the path matches no node, its last step is taken as an attribute of the node at
            // the rest of the path: '/a/b/c' looks for attribute 'c' on '/a/b'. If neither exists,
            // NotFoundException is thrown and nothing is created.
            var i = Ziel.LastIndexOf('/');
            var a = Ziel[..i];
            var attribute = Ziel[(i + 1)..];
            target = nsm != null ? xml.SelectSingleNode(a, nsm) : xml.SelectSingleNode(a);
            if (target != null)
            {
                var t = target.Attributes?[attribute];
                if (t != null)
                    t.InnerText = Wert;
                else
                    throw new NotFoundException(Ziel);
            }
            else
                throw new NotFoundException(Ziel);
        }
    }

    public void AddValue(string Ziel, string Wert)
    {
        // An empty path or empty value is ignored, so this overload cannot write an empty string.
        if (!string.IsNullOrEmpty(Ziel) && !string.IsNullOrEmpty(Wert))
            AddValue(xml!, Ziel, Wert, nsm);
    }

    public static XmlNode? GetValue(XmlDocument? xml, string Adresse, XmlNamespaceManager? nsm)
    {
        if (xml == null) return null;
        if (nsm != null)
            return xml.SelectSingleNode(Adresse, nsm);
        else
            return xml.SelectSingleNode(Adresse);
    }

    public XmlNode? GetValue(string Adresse)
    {
        return GetValue(XML, Adresse, NSM);
    }

    public decimal GetDecimal(string Adresse)
    {
        // A missing node throws ArgumentException instead of yielding a default.
        var node = GetValue(Adresse);
        if (node != null)
            return (decimal)Format.Str2Dbl(node.InnerText)!;
        throw new ArgumentException("Angegebene Adresse wurde nicht gefunden");
    }

    public void AddLD(string Quelle, System.Collections.Specialized.ListDictionary Ziel, string Name,
        IFormatProvider? Format)
    {
        // Without a document, nothing is copied and nothing is thrown.
        if (xml != null)
        {
            XmlNode? node;
            if (nsm != null)
                node = xml.SelectSingleNode(Quelle, nsm);
            else
                node = xml.SelectSingleNode(Quelle);

            if (node != null)
            {
                // The old entry is removed first so that Add cannot fail on a duplicate name.
                Ziel.Remove(Name);
                var s = "";

                // Value is set for attribute and text nodes; for elements it is null, so their
                // InnerText is used.
                if (node.Value != null)
                    s = Format == null ? node.Value : node.Value.ToString(Format);
                else
                    s = Format == null ? node.InnerText : node.InnerText.ToString(Format);

                if (s != null)
                    Ziel.Add(Name, s);
                else
                    Ziel.Add(Name, node.InnerText);
            }
            else
                throw new NotFoundException(Quelle);
        }
    }

    public void AddLD(string Quelle, System.Collections.Specialized.ListDictionary Ziel, string Name, string Format)
    {
        if (xml != null)
        {
            XmlNode node;
            if (nsm != null)
                node = xml.SelectSingleNode(Quelle, nsm)!;
            else
                node = xml.SelectSingleNode(Quelle)!;

            if (node != null)
            {
                Ziel.Remove(Name);
                var s = "";

                // Same choice of Value or InnerText, but the text goes through Format.FormatData
                // when a format string is given.
                if (node.Value != null)
                    s = Format == null ? node.Value : NORDEREN.Formatting.Format.FormatData(node.Value, Format)!.ToString();
                else
                    s = Format == null ? node.InnerText : NORDEREN.Formatting.Format.FormatData(node.InnerText, Format)!.ToString();

                if (s != null)
                    Ziel.Add(Name, s);
                else
                    Ziel.Add(Name, node.InnerText);
            }
            else
                throw new NotFoundException(Quelle);
        }
    }

    public void AddLD(string Quelle, System.Collections.Specialized.ListDictionary Ziel, string Name)
    {
        // The cast to string? picks the format-string overload, since a bare null would match
        // both; with no format the raw text is stored.
        AddLD(Quelle, Ziel, Name, (string?)null);
    }

    public string PrettyPrint()
    {
        return PrettyPrint(xml!.OuterXml);
    }

    public string PrettyPrint(bool OmitResolver)
    {
        return PrettyPrint(xml!.OuterXml, OmitResolver);
    }

    public string PrettyPrint(string XML)
    {
        return PrettyPrint(XML, false);
    }

    public static string PrettyPrint(string XML, bool OmitResolver)
    {
        var result = XML;

        using (var ms = new MemoryStream())
        {
            using (XmlTextWriter tx = new XmlTextWriter(ms, Encoding.Unicode))
            {
                var doc = new XmlDocument();
                // With no resolver, external resources such as a referenced DTD are not loaded
                // while parsing.
                if (OmitResolver)
                    doc.XmlResolver = null;
                // Malformed XML raises XmlException, which is swallowed, so the input string is
                // returned unchanged.
                try
                {
                    doc.LoadXml(XML);
                    tx.Formatting = System.Xml.Formatting.Indented;
                    doc.WriteContentTo(tx);
                    // The flushes push the writer's buffered output into the stream, and rewinding
                    // to position 0 lets the StreamReader read it from the start.
                    tx.Flush();
                    ms.Flush();
                    ms.Position = 0;
                    var sr = new StreamReader(ms);
                    result = sr.ReadToEnd();
                }
                catch (XmlException)
                {
                }
            }
        }

        return result;
    }

    public static string Serialize(string? FileName, object Persistee, bool pretty, Encoding enc)
    {
        // The serializer is built for the runtime type, so the object's actual class, not a base
        // type, shapes the XML.
        var serializer = new XmlSerializer(Persistee.GetType());
        var sb = new StringBuilder();
        using (var writer = new StringWriter(sb))
        {
            serializer.Serialize(writer, Persistee);
        }

        var inner = pretty ? PrettyPrint(sb.ToString(), true) : sb.ToString();

        // With no file name the XML is only returned; otherwise it is also written to the file in
        // the given encoding, replacing its content.
        if (!string.IsNullOrEmpty(FileName))
            File.WriteAllText(FileName, inner, enc);
        return inner;
    }

    public static string Serialize(string? FileName, object Persistee, bool pretty = true)
    {
        return Serialize(FileName, Persistee, pretty, Encoding.UTF8);
    }

    public static string RemoveAllNamespaces(string xmlDocument)
    {
        var xml = RemoveAllNamespaces(XElement.Parse(xmlDocument));
        return xml.ToString();
    }

    private static XElement RemoveAllNamespaces(XElement xmlDocument)
    {
        XElement xml;
        // A leaf keeps its text and attributes under its local name. An element with children is
        // rebuilt only from its recursively stripped children, so its own attributes and any text
        // between children are dropped.
        if (!xmlDocument.HasElements)
        {
            var xElement = new XElement(xmlDocument.Name.LocalName)
            {
                Value = xmlDocument.Value
            };
            foreach (var attribute in xmlDocument.Attributes())
                xElement.Add(attribute);

            xml = xElement;
        }
        else
        {
            xml = new XElement(xmlDocument.Name.LocalName,
                xmlDocument.Elements().Select(el => RemoveAllNamespaces(el)));
        }

        return xml;
    }
}
