/*
 * Suchbaum stores sequences as paths in a tree, one node per element. Add reuses or creates the
 * matching child and recurses with the rest of the sequence; Contains follows the same path.
 */
using System.Collections.Generic;
using System.Linq;

namespace NORDEREN.Collections;

public class Suchbaum<T>(T Stelle)
{
    private readonly T Stelle = Stelle;
    private List<Suchbaum<T>> Kinder = [];
    private Suchbaum<T>? Vater = null;

    public void Add(T[] Element)
    {
        if (Element.Length < 1) return;
        Suchbaum<T>? kind = null;
        foreach (var k in Kinder)
            if (k.Stelle!.Equals(Element[0])) kind = k;
        if (kind == null)
        {
            kind = new Suchbaum<T>(Element[0]) { Vater = this };
            Kinder.Add(kind);
        }
        kind.Add(Element.Skip(1).ToArray());
    }

    public bool Contains(T[]? Element)
    {
        // An empty rest counts as found, so prefixes match as well: after adding [a, b, c],
        // Contains([a, b]) is true.
        if (Element == null || Element.Length < 1) return true;
        return Kinder.Any(k => k.Stelle!.Equals(Element[0]) && k.Contains(Element.Skip(1).ToArray()));
    }

    public Suchbaum<T>? LeafOf(T[] Element)
    {
        // Follows the path as Contains does; null where the path is absent.
        if (Element.Length < 1) return this;
        var kind = Kinder.FirstOrDefault(k => k.Stelle!.Equals(Element[0]));
        return kind?.LeafOf(Element.Skip(1).ToArray());
    }

    public void Remove(T[] Element)
    {
        // The node at the end of the path goes, with all below it.
        var leaf = LeafOf(Element);
        leaf?.Vater?.Kinder.Remove(leaf);
    }
}
