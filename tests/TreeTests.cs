/*
 * Checks that Tree.Emerge builds a forest from a flat list through ITreeable.IsParentOf, that
 * enumeration yields each node before its subtree, and that Strip prunes branches made only of
 * empty nodes.
 */
using NORDEREN.Collections;
using Xunit;

namespace NORDEREN.Tests;

public class TreeTests
{
    public class Knoten : ITreeable<Knoten>, IComparable<Knoten>, IEmpty
    {
        public int Id;
        public int Vater;
        public bool Leer;
        /// <summary>
        /// A node is the parent of each node whose Vater equals its Id.
        /// </summary>
        public bool IsParentOf(Knoten kind) => kind.Vater == Id;
        public int CompareTo(Knoten other) => Id.CompareTo(other.Id);
        public bool IsEmpty() => Leer;
    }

    static Knoten K(int id, int vater, bool leer = false) => new() { Id = id, Vater = vater, Leer = leer };

    [Fact]
    public void Emerge_und_Aufzaehlung_liefern_Eltern_vor_Kindern()
    {
        var wurzeln = Tree<Knoten>.Emerge([K(3, 1), K(1, 0), K(4, 3), K(2, 1), K(9, 8)]);
        // Nodes whose parent is not in the list become roots: 1 (parent 0) and 9 (parent 8).
        Assert.Equal([1, 9], wurzeln.Select(w => w.Data.Id));
        // 3 and its child 4 come before 2.
        Assert.Equal([1, 3, 4, 2], wurzeln[0].Select(k => k.Id));
        Assert.Equal([9], wurzeln[1].Select(k => k.Id));
    }

    [Fact]
    public void Strip_entfernt_leere_Zweige()
    {
        var wurzel = Tree<Knoten>.Emerge([K(1, 0), K(2, 1, true), K(3, 2, true), K(4, 1, true), K(5, 4)])![0];
        // 2 and 3 are empty and go; 4 is empty but stays because its child 5 is not. The call
        // returns false here, where the root is kept.
        Assert.False(wurzel.Strip());
        Assert.Equal([1, 4, 5], wurzel.Select(k => k.Id));
        // Zeit does not implement ITreeable, and Emerge rejects it at run time.
        Assert.Throws<CollectionException>(() => Tree<Zeit>.Emerge([new Zeit()]));
    }

    public class Zeit : IComparable<Zeit>
    {
        public int CompareTo(Zeit other) => 0;
    }
}
