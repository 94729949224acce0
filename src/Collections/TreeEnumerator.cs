/*
 * Walks a Tree<T> depth first: the Data of the node it starts at, then each child's subtree in
 * Nodes order.
 */
using System.Collections;
using System.Collections.Generic;

namespace NORDEREN.Collections
{
    public class TreeEnumerator<T> : IEnumerator<T>
        where T : IComparable<T>, new()
    {
        private readonly Tree<T> Wurzel;
        private IEnumerator<T> inner;

        public TreeEnumerator(Tree<T> Wurzel)
        {
            this.Wurzel = Wurzel;
            inner = Walk(Wurzel).GetEnumerator();
        }

        public T Current => inner.Current;

        object? IEnumerator.Current => Current;

        public bool MoveNext() => inner.MoveNext();

        public void Reset() => inner = Walk(Wurzel).GetEnumerator();

        public void Dispose() => inner.Dispose();

        private static IEnumerable<T> Walk(Tree<T> Knoten)
        {
            yield return Knoten.Data;
            foreach (var kind in Knoten.Nodes)
                foreach (var t in Walk(kind))
                    yield return t;
        }
    }
}
