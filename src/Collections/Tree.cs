/*
 * Tree<T> is a node with Data and child Nodes. Emerge arranges a flat list into trees by asking
 * each element's ITreeable implementation which elements are its children. Strip prunes subtrees
 * whose data is IEmpty. Nodes are ordered by their Data, so child lists can be sorted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NORDEREN.Collections
{
    /// <summary>
    /// Hilfsklasse für Bäume
    /// </summary>
    public class Tree<T> : IEnumerable<T>, IComparable
        where T : IComparable<T>, new()
    {
        /// <summary>
        /// nimmt eine Liste von Bäumen und macht daraus eine Hierarchie von Bäumen
        /// </summary>
        /// <param name="AlleKnoten">Alle T, welche ITreeable implementieren</param>
        public static List<Tree<T>>? Emerge(List<Tree<T>>? AlleKnoten)
        {
            if (AlleKnoten == null || AlleKnoten.Count == 0) return null;
            var iTreeableType = typeof(ITreeable<T>);
            var isTreeable = iTreeableType.IsAssignableFrom(typeof(T));
            if (!isTreeable)
                throw new CollectionException("T muss ITreeable implementieren für Emerge()!");
            // The result is a copy, so children can be removed from it while the original list is
            // being iterated; the nodes left are the roots.
            var result = AlleKnoten.ToList();
            foreach (var parent in AlleKnoten)
                foreach (var child in AlleKnoten)
                    if (((ITreeable<T>)parent.Data!).IsParentOf(child.Data))
                    {
                        // Every pair is tested, n² in all; a child claimed by two parents is
                        // attached to both.
                        parent.Nodes.Add(child);
                        result.Remove(child);
                    }

            return result;
        }
        /// <summary>
        /// nimmt eine Liste von Daten und macht daraus eine Hierarchie
        /// </summary>
        public static List<Tree<T>>? Emerge(List<T> AlleKnoten)
        {
            var l = new List<Tree<T>>();
            foreach (var t in AlleKnoten)
                l.Add(new Tree<T> { Data = t });
            return Emerge(l);
        }
        /// <summary>
        /// löscht das, was leer gebunden ist
        /// </summary>
        /// <returns>success</returns>
        public bool Strip()
        {
            if (Data is not IEmpty)
                throw new ArgumentException("T muss IEmpty implementieren für Strip()!");

            // Runs backwards so that RemoveAt does not shift children that are still to be
            // visited.
            for (var i = Nodes.Count - 1; i >= 0; i--)
                if (Nodes[i].Strip())
                    Nodes.RemoveAt(i);
            Nodes.Sort();
            // A node reports itself empty only when all its children were stripped and its own
            // data is empty; the caller then removes it.
            return Nodes.Count == 0 && ((IEmpty)Data).IsEmpty();
        }

        /// <summary>
        /// Gibt einen neuen Enumerator an diesem Wurzelknoten zurück
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return new TreeEnumerator<T>(this);
        }

        private static readonly T EmptyT = new();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The new() constraint creates a default T, so Data is set before anything is assigned.
        /// </summary>
        public T Data = new();
        public List<Tree<T>> Nodes = [];

        public int CompareTo(object? obj)
        {
            // Comparing with anything but a Tree<T> throws InvalidCastException.
            var b = (Tree<T>)obj!;
            return Data.CompareTo(b.Data);
        }
    }
}
