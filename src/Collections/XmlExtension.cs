/*
 * Removes named child elements, named attributes or both from an XML node; Remove dispatches on
 * RemoveType and handles attributes before elements.
 */
using System.Xml;

namespace NORDEREN.Collections
{
    public static class XmlExtension
    {
        public enum RemoveType
        {
            Elements,
            Attributes,
            ElementsAndAttributes,
        }

        public static void RemoveElements(this XmlNode xn, IEnumerable<string> Children)
        {
            // The indexer returns only the first child element with a given name, so one matching
            // element is removed per listed name.
            foreach (var c in Children)
                if (xn[c] != null)
                    xn.RemoveChild(xn[c]!);
        }

        public static void RemoveAttributes(this XmlNode xn, IEnumerable<string> Children)
        {
            // Attributes is null on nodes that are not elements, so xn must be an element.
            foreach (var c in Children)
                if (xn.Attributes![c] != null)
                    xn.Attributes.Remove(xn.Attributes[c]!);
        }

        public static void Remove(this XmlNode xn, IEnumerable<string> Children, RemoveType whichChildren)
        {
            if (whichChildren == RemoveType.Attributes || whichChildren == RemoveType.ElementsAndAttributes)
            {
                RemoveAttributes(xn, Children);
            }

            if (whichChildren == RemoveType.Elements || whichChildren == RemoveType.ElementsAndAttributes)
            {
                RemoveElements(xn, Children);
            }
        }
    }
}
