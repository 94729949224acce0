/*
 * Collection helpers used across the library: joining elements to text, order checks, type
 * conversion, duplicate removal, set-style tests, building dictionaries from pairs, most-frequent
 * and random picks, and an in-place quicksort that works through get and set delegates.
 * IEnumerableHelper holds the core joining and order logic, and the IEnumerableEx extension
 * methods mostly forward to it. QuickSort and Partition share one ElementAccess passed by
 * reference. Several methods walk their source again with Count or ElementAt, so lazy sequences
 * are evaluated more than once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NORDEREN.Collections
{

    /// <summary>
    /// Exception speziell für NORDEREN-Collection Funktionen.
    /// </summary>
    [Serializable()]
    public class CollectionException : Sys.BJException
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="CollectionException "/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public CollectionException(string message)
            : base(message)
        {
        }
                
        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">Die Fehlerbeschreibung.</param>
        /// <param name="exception">Die innere Exception.</param>
        public CollectionException(string message, Exception exception)
            : base(message, exception)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionException"/> class.
        /// </summary>
        public CollectionException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected CollectionException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Exception falls in einer Collection ein Element nicht existiert.
    /// </summary>
    [Serializable()]
    public class NotFoundException : CollectionException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotFoundException"/> class.
        /// </summary>
        /// <param name="Message">Die Fehlerbeschreibung.</param>
        public NotFoundException(string Message)
        :base(Message)
        {

        }
    }

    /// <summary>
    /// Helfermethoden für IEnumerable-Objekte.
    /// </summary>
    public class IEnumerableHelper
    {
        /// <summary>
        /// Zeichenkette aus einer Aufzählung erstellen.
        /// </summary>
        /// <param name="data">Die Aufzählung</param>
        /// <param name="Separator">Der Trenner.</param>
        /// <param name="Prefix">Prefix für jedes Element.</param>
        /// <param name="Postfix">Postfix für jedes Element.</param>
        /// <param name="OmitNull">Nullelemente vernachlässigen.</param>
        /// <param name="Trim">GGF. Trim ausführen auf ToString-Funktion.</param>
        /// <returns></returns>        
        public static string Concatenate(System.Collections.IEnumerable data, string Separator, string Prefix, string Postfix, bool OmitNull = true, bool Trim = false)
        {
            // A null sequence gives null, not an empty string.
            if (data == null)
                return null;
            // Each element is written as Prefix + text + Postfix + Separator, and only the final
            // separator is cut off afterwards: ['a', 'b'] with separator ',', prefix '[' and
            // postfix ']' becomes '[a],[b],' and then '[a],[b]'.
            var Pfix = Postfix + Separator;
            var sb = new System.Text.StringBuilder();
            foreach (var e in data)
            {
                if (e == null)
                {
                    if (OmitNull)
                    {
                        continue;
                    }
                    // With OmitNull false, a single null element aborts the whole join.
                    throw new InvalidOperationException("Die Einträge der Liste dürfen nicht null sein!");
                }
                sb.Append(Prefix + (Trim ? e.ToString().Trim() : e.ToString()) + Pfix);
            }
            var res = sb.ToString();
            // An empty sequence, or one whose elements were all skipped, gives an empty string
            // because nothing is cut.
            if (res.Length > 0)
                res = res.Substring(0, res.Length - Separator.Length);
            return res;
        }

        /// <summary>
        /// Aufzählung zu einer Zeichenkette aggregieren.
        /// </summary>
        /// <param name="data">Die Aufzählung.</param>
        /// <param name="Separator">Der Trenner.</param>
        /// <param name="OmitNull">Falls Elemente null sind, sollen diese vernachlässigt werden?</param>
        /// <returns></returns>        
        public static string Concatenate(System.Collections.IEnumerable data, string Separator, bool OmitNull)
        {
            return Concatenate(data, Separator, "", "", OmitNull, false);
        }

        /// <summary>
        /// Aufzählung zu einer Zeichenkette aggregieren.
        /// </summary>
        /// <param name="data">Die Aufzählung.</param>
        /// <param name="Separator">Der Trenner.</param>
        /// <returns></returns>
        public static string Concatenate(System.Collections.IEnumerable data, string Separator)
        {
            return Concatenate(data, Separator, "", "", true, false); 
        }

        /// <summary>
        /// Aufzählung knoktenieren und von jedem Element zusätzliche Info ausgeben.
        /// </summary>
        /// <typeparam name="T">Elementtyp</typeparam>
        /// <param name="data">Die Aufzählung</param>
        /// <param name="f">Funktion fügt Trennzeichen hinzu, wenn letztes(2.Wert) Element false.</param>
        /// <returns></returns>
        public static string Concatenate<T>(IEnumerable<T> data, Func<T, bool, string> f)
        {
            // f receives each element and whether it is the last one, so it can leave out the
            // separator there; with ['a', 'b'] and f = (e, last) => e + (last ? "" : ","), the
            // result is 'a,b'. An empty sequence gives an empty string.
            var result = "";
            var ds = data.ToList();
            for (int i = 0; i < ds.Count; i++)
                result += f(ds[i], i == (ds.Count - 1));
            return result;
        }

        /// <summary>
        /// Ordnung der Elemente prüfen.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool Ordered<T>(IEnumerable<T> data)
            where T : IComparable<T>
        {
            // Null or fewer than two elements count as ordered; equal neighbours are allowed, so
            // [1, 2, 2, 3] is ordered and [2, 1] is not.
            if (data == null || data.Count() < 2)
                return true;
            T[] AsArray = data.ToArray();
            for (int i = 1; i < AsArray.Length; i++)
            {
                if (AsArray[i].CompareTo(AsArray[i - 1]) < 0)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Erweiterungsmethoden für die allgemeine <see cref="IEnumerable{T}"/> Schnittstelle.
    /// </summary>
    public static class IEnumerableEx
    {
        /// <summary>
        /// Aufzählung in einen Zieltyp konvertieren
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="src"></param>
        /// <param name="graceful">Bricht das Laufen durch die Liste im Fehlerfalle auf.</param>
        /// <returns></returns>
        public static TResult[] Convert<TSource, TResult>(this IEnumerable<TSource> src, bool graceful = false)
        {
            var res = new List<TResult>();
            // Without graceful, the first failing ChangeType throws out of the method.
            if (!graceful)
            {
                foreach (var e in src)
                    res.Add((TResult)System.Convert.ChangeType(e, typeof(TResult)));
            }
            else
            {
                // With graceful, a failure stops the loop and the elements converted so far are
                // returned: ['1', 'x', '3'] converted to int gives [1].
                try
                {
                    foreach (var e in src)
                        res.Add((TResult)System.Convert.ChangeType(e, typeof(TResult)));

                }
                catch (Exception)
                {
                }
            }
            return res.ToArray();
        }

        /// <summary>
        /// Aufzählung zu einer Zeichenkette aggregieren.
        /// </summary>
        /// <typeparam name="TSource">Quelle</typeparam>
        /// <param name="src">Aufzählung</param>
        /// <param name="Separator">Der Trenner</param>
        /// <returns></returns>
        public static string Concatenate<TSource>(this IEnumerable<TSource> src, string Separator)
        {
            return IEnumerableHelper.Concatenate(src, Separator);
        }

        /// <summary>
        /// Aufzählung zu einer Zeichenkette aggregieren.
        /// </summary>
        /// <typeparam name="TSource">Quelle</typeparam>
        /// <param name="src">Aufzählung</param>
        /// <param name="Separator">Der Trenner</param>
        /// <param name="Prefix">Ein Prefix für jeden Eintrag</param>
        /// <param name="Postfix">Ein Postfix für jeden Eintrag</param>
        /// <returns></returns>
        public static string Concatenate<TSource>(this IEnumerable<TSource> src, string Separator, string Prefix, string Postfix)
        {
            // Forwards with OmitNull true and Trim false, so null elements are skipped.
            return IEnumerableHelper.Concatenate(src, Separator, Prefix, Postfix);
        }

        /// <summary>
        /// Aufzählung knoktenieren und von jedem Element zusätzliche Info ausgeben.
        /// </summary>
        /// <typeparam name="TSource">Elementtyp</typeparam>
        /// <param name="src">Eine Aufzählung</param>
        /// <param name="f">Funktion fügt Trennzeichen hinzu, wenn letztes(2.Wert) Element false.</param>
        /// <returns></returns>
        public static string Concatenate<TSource>(this IEnumerable<TSource> src, Func<TSource, bool, string> f)
        {
            return IEnumerableHelper.Concatenate(src, f);
        }

        /// <summary>
        /// Aufzählung aggregieren.
        /// </summary>
        /// <typeparam name="TSource">Elementtyp</typeparam>
        /// <param name="src">Aufzählung</param>
        /// <param name="Separator">Der Trenner</param>
        /// <param name="Prefix">Ein Prefix für jeden Eintrag</param>
        /// <param name="Postfix">Ein Postfix für jeden Eintrag</param>
        /// <param name="OmitNull">Name wirklich selbsterklärend...</param>
        /// <param name="Trim">Trimmt die Zeichenkettendarstellung jedes Elements.</param>
        /// <returns></returns>
        public static string Concatenate<TSource>(this IEnumerable<TSource> src, string Separator, string Prefix, string Postfix, bool OmitNull = true, bool Trim = false)
        {
            return IEnumerableHelper.Concatenate(src, Separator, Prefix, Postfix, OmitNull, Trim);
        }
       
        /// <summary>
        /// Materialisiert eine IEnumerable in ein Array und entfernt dabei Duplikate.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="src"></param>
        /// <returns></returns>
        public static T[] RemoveDuplicates<T>(this IEnumerable<T> src)
        where T : IComparable
        {
            // Works on a sorted copy: indices whose element compares equal to its predecessor are
            // collected, and every other element is then copied out. Example: [3, 1, 3, 2, 1]
            // sorts to [1, 1, 2, 3, 3], indices 1 and 4 are marked, and the result is [1, 2, 3],
            // so the output is in sorted order, not input order.
            var sorted = src.ToArray();
            Array.Sort(sorted);
            var duplicates = new System.Collections.Generic.List<int>();
            for (int i = 1; i < sorted.Length; i++)
                if (CompareWithNull(sorted[i], sorted[i - 1]) == 0)
                    duplicates.Add(i);
            var result = new T[sorted.Length - duplicates.Count];
            var n = 0;
            // The marked indices were added in ascending order, which is what BinarySearch needs.
            for (int i = 0; i < sorted.Length; i++)
                if (duplicates.BinarySearch(i) < 0)
                    result[n++] = sorted[i];
            return result;
        }

        /// <summary>
        /// Prüft, ob die Enumerable sortiert ist.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool IsOrdered<T>(this IEnumerable<T> data)
            where T:IComparable<T>
        {
            return IEnumerableHelper.Ordered(data);
        }

        /// <summary>
        /// Verknüpft eine Liste mit mindestens 0 Elementen durch Vereinigung.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="l"></param>
        /// <param name="elems"></param>
        /// <returns></returns>
        public static IEnumerable<T> Union<T>(this IEnumerable<T> l, params T[] elems)
        {
            // Resolves to LINQ's Union with a null comparer, so default equality is used and
            // duplicates from both sides are dropped: [1, 2, 2] united with 2 and 3 gives 1, 2, 3.
            return l.Union(elems,null);
        }

        /// <summary>
        /// Bundles the getter and setter so QuickSort and Partition can sort any indexable storage;
        /// it is passed by reference so the same delegates travel through every recursion step.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        struct ElementAccess<T>
            where T : IComparable<T>
        {
            public Func<int, T> getVal;
            public Action<int, T> setVal;
        }

        /// <summary>
        /// Orders null before any non-null value and treats two nulls as equal, so
        /// CompareWithNull(null, x) is -1 and CompareWithNull(x, null) is 1 for a non-null x.
        /// </summary>
        internal static int CompareWithNull<T>(T x1,T x2)
            where T:IComparable
        {
            if (x2 == null && (x1 == null))
                return 0;
            if (x2 != null && (x1 != null))
                return x1.CompareTo(x2);
            if (x1 == null)
                return -1;
            return 1;
        }

        static void QuickSort<T>(int links, int rechts, ref ElementAccess<T> a)
            where T : IComparable<T>
        {
            // Sorts the inclusive range links..rechts; after each partition it recurses into the
            // smaller side and loops on the larger one, which keeps the recursion depth
            // logarithmic in the range length.
            while (rechts > links)
            {
                int x = Partition<T>(links, rechts, ref a);
                if (rechts - x > x - links)
                {
                    QuickSort<T>(links, x - 1, ref a);
                    links = x + 1;
                }
                else
                {
                    QuickSort<T>(x + 1, rechts, ref a);
                    rechts = x - 1;
                }
            }
        }

        static int Partition<T>(int links, int rechts, ref ElementAccess<T> a)
            where T : IComparable<T>
        {
            // Uses the last element as pivot; hin moves right past elements smaller than the
            // pivot, zurueck moves left past elements not smaller than it, and out-of-place pairs
            // are swapped until the two cross.
            int hin = links;
            int zurueck = rechts - 1;
            T pivot = a.getVal(rechts);
            do
            {
                while (hin < rechts && a.getVal(hin).CompareTo(pivot) < 0)
                    hin++;
                while (zurueck > links && a.getVal(zurueck).CompareTo(pivot) >= 0)
                    zurueck--;
                if (hin < zurueck)
                {
                    var swap = a.getVal(hin);
                    a.setVal(hin, a.getVal(zurueck));
                    a.setVal(zurueck, swap);
                }
            }while (hin < zurueck);
            // Swapping the pivot into position hin puts it in its final place: everything left of
            // hin is smaller, and nothing right of it is smaller. Example: [3, 1, 2] swaps 3 and 1
            // to give [1, 3, 2], hin stops at 1, and the final swap gives [1, 2, 3] with return
            // value 1.
            var swap3 = a.getVal(hin);
            a.setVal(hin, a.getVal(rechts));
            a.setVal(rechts, swap3);
            return hin;
        }

        /// <summary>
        /// Sorts fast, but in place with no extra cost of memory.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="getVal">A pointer to a function that can give back the element at a given index.</param>
        /// <param name="setVal">A pointer to a function which can change the element at a given index.</param>
        /// <param name="length">How big is you element list?</param>
        public static void qSort<T>(Func<int, T> getVal, Action<int,T> setVal,int length)
        where T:IComparable<T>
        {            
            ElementAccess<T> a;
            a.getVal = getVal;
            a.setVal = setVal;
            // A length of 0 or 1 leaves the range empty, so nothing is read or written. For an
            // array the call is qSort(i => arr[i], (i, v) => arr[i] = v, arr.Length); the sort is
            // not stable.
            QuickSort<T>(0, length - 1, ref a);
        }

        /// <summary>
        /// Prüft ob alle Elemente der Liste den gegebenen Typ <typeparamref name="U"/> haben.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="U"></typeparam>
        /// <param name="l"></param>
        /// <returns></returns>
        public static bool OfType<T, U>(this IEnumerable<T> l)
        {
            // An empty sequence gives true, and a null element fails the is test, so it gives
            // false.
            return l.All(e => e is U);
        }

        /// <summary>
        /// Erweiterung der Contains Methode, die hier eine Funktion zum Vergleichen haben will.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="l"></param>
        /// <param name="pred"></param>
        /// <returns></returns>
        public static bool Contains<T>(this System.Collections.IEnumerable l, Predicate<T> pred)
        {
            // Each element is cast to T, so an element of another type throws
            // InvalidCastException.
            foreach (var x in l)
                if (pred((T)x))
                    return true;
            return false;
        }

        /// <summary>
        /// Prüft ob in list mindestens eines der Elemente aus tests vorhanden ist, ohne tests wird true geliefert.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="tests"></param>
        /// <returns></returns>
        public static bool ContainsAny<T>(this IEnumerable<T> list,params T[] tests)
        where T:IComparable<T>
        {
            // No tests gives true, even for an empty list; otherwise a null test matches a null
            // element, other values are compared with Equals, and every pair is checked.
            if (tests == null || tests.Length == 0)
                return true;
            foreach (var o in list)
            {
                foreach (var t in tests)
                {
                    if (t == null && (o==null))
                        return true;
                    if((t != null)&&(o!=null)&&t.Equals(o))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Prüft ob in list entweder auch alle Elemente vorhanden sind.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="tests"></param>
        /// <returns></returns>
        public static bool ContainsAll<T>(this IEnumerable<T> list,params T[] tests)
        where T:IComparable<T>
        {
            if (tests == null || tests.Length == 0)
                return true;
            // Intersect yields distinct values, so the distinct tests are counted.
            return(tests.Distinct().Count() == list.Intersect(tests).Count());
        }

        /// <summary>
        /// Exceptions sind Elemente, die aus der Aufzählung entfernt werden sollen.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="exceptions"></param>
        /// <returns></returns>
        public static IEnumerable<T> Except<T>(this IEnumerable<T> list,params T[] exceptions)
        {
            // With no exceptions the same sequence is returned untouched; otherwise LINQ's Except
            // applies, which also drops duplicates, so [1, 1, 2] minus 2 gives [1].
            if (exceptions == null || (exceptions.Length == 0))
                return list; 
            return list.Except(exceptions.AsEnumerable());
        }

        /// <summary>
        /// Baut aus einer Liste mit 2n Elementen ein Dictionary mit n Elementen. Achtung Speicherbedarf ~ 2x
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static System.Collections.Generic.Dictionary<T, T> ToDictionary<T>(this IEnumerable<T> list)
        {
            var result = new System.Collections.Generic.Dictionary<T, T>();
            if (list != null)
            {
                // An odd count throws ArgumentException; a null list gives an empty dictionary.
                if (list.Count() % 2 == 1)
                    throw new ArgumentException("Die Liste muss eine gerade Anzahl an Einträgen enthalten!", "list");
                // Consecutive elements form key and value: ['k1', 'v1', 'k2', 'v2'] becomes {k1:
                // v1, k2: v2}. A repeated or null key makes Dictionary.Add throw. For sequences
                // that are not lists, Count and ElementAt walk the source again on each step.
                for (int i = 0; i < list.Count(); i += 2)
                    result.Add(list.ElementAt(i), list.ElementAt(i + 1));
            }
            return result;
        }

        /// <summary>
        /// Baut aus einer Liste mit 2n Elementen ein Dictionary mit n Elementen. Achtung Speicherbedarf ~ 2x
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static System.Collections.Generic.Dictionary<T, T> ToDictionary2<T>(this IEnumerable<T> list)
        {
            var result = new System.Collections.Generic.Dictionary<T, T>();
            if (list != null)
            {
                if (list.Count() % 2 == 1)
                    throw new ArgumentException("Die Liste muss eine gerade Anzahl an Einträgen enthalten!", "list");
                // Here the first half holds the keys and the second half the values, so ['k1',
                // 'k2', 'v1', 'v2'] also becomes {k1: v1, k2: v2}.
                var n = list.Count() / 2;
                for (int i = 0; i < n; i++)
                    result.Add(list.ElementAt(i), list.ElementAt(n + i));
            }
            return result;
        }

        /// <summary>
        /// Ermittelt das häufigste Element in einer Enumerable.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <returns></returns>
        public static T MostFrequent<T>(this IEnumerable<T> items)
        {
            if (items == null || items.Count() == 0)
                return default(T);

            // Null elements are not counted; if nothing else remains, the default value is
            // returned.
            var filtered = items.Where(item => item != null);
            if (!filtered.Any())
                return default(T);

            // GroupBy keeps groups in order of first appearance and OrderByDescending is stable,
            // so on a tie the value seen first wins: ['b', 'a', 'a', 'b'] gives 'b'.
            var result = filtered
                .GroupBy(item => item)
                .OrderByDescending(group => group.Count())
                .Select(group => group.Key)
                .FirstOrDefault();
            return result;
        }

        /// <summary>
        /// Gibt alle Positionen zurück an der ein Predikat in der Sequenz erfüllt ist.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sequence"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        [Obsolete("War schlicht falsch! Nicht nutzen!", true)]
        public static IEnumerable<int> FindAllIndices<T>(this IEnumerable<T> sequence, Func<T, bool> predicate)
        {
            // The attribute makes any call a compile error; the body yields the zero-based
            // positions where predicate holds.
            int index = 0;
            foreach (T item in sequence)
            {
                if (predicate(item))
                    yield return index;
                index++;
            }
            yield break;
        }

        /// <summary>
        /// Veraltet und ohne Wirkung.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sequence"></param>
        /// <param name="predicate"></param>
        [Obsolete("War schlicht falsch! Nicht nutzen!", true)]
        public static void RemoveAll<T>(this IEnumerable<T> sequence, Func<T, bool> predicate)
        {
        }

        /// <summary>
        /// Überladung für <paramref name="predicate"/> als <see cref="System.Predicate{T}"/>, um schnelleres Entfernen für <see cref="ICollection{T}"/> zu ermöglichen.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <param name="predicate"></param>
        public static void RemoveAll<T>(this ICollection<T> collection, Predicate<T> predicate)
        {
            // A List<T> uses its own RemoveAll. Other collections first copy the matches into a
            // list, because removing while enumerating the collection would break the enumeration,
            // and then remove each match with Remove.
            if (collection is List<T>)
                ((List<T>)collection).RemoveAll(predicate);
            else
            {
                var thrownAway = collection.Where(t => predicate(t)).ToList();
                foreach (var thrownElement in thrownAway)
                    collection.Remove(thrownElement);
            }
        }

        /// <summary>
        /// Wendet auf alle Elemente einer Sequenz eine Auswahlfunktion an und gibt nur die von nicht null zurück.
        /// </summary>
        /// <typeparam name="AusgangsTyp"></typeparam>
        /// <typeparam name="ZielTyp"></typeparam>
        /// <param name="c"></param>
        /// <param name="f"></param>
        /// <returns></returns>
        public static IEnumerable<ZielTyp> SelectNotNull<AusgangsTyp, ZielTyp>(this IEnumerable<AusgangsTyp> c, Func<AusgangsTyp, ZielTyp> f)
            => c.Where(a => (a != null) && (f(a) != null)).Select(f);

        /// <summary>
        /// Wählt ein Element per Zufall aus der Liste aus.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="c"></param>
        /// <returns></returns>
        public static T Draw<T>(this IEnumerable<T> c)
        {
            // Null or empty gives the default value; otherwise Random.Next(count) picks an index
            // from 0 to count - 1, with a new Random created on each call.
            if (c == null || c.Count() == 0)
                return default(T);
            return (c.ElementAt(new Random().Next(c.Count())));
        }


        /// <summary>
        /// Fertigt einen Schnappschuss des Inhalts an (anstelle der Abfrage ins Enumerable.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static T[] ToSnapshot<T>(this IEnumerable<T> source) => source.ToArray();
    }



    /// <summary>
    /// Erweiterungsmethoden für die allgemeine <see cref="ICollection{T}"/> Schnittstelle.
    /// </summary>
    public static class ICollectionEx
    {
        /// <summary>
        /// Entfernt oder fügt <paramref name="element"/> zur Liste <paramref name="list"/> hinzu, je nach dem ob enthalten oder nicht.                
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="element"></param>
        public static void Toggle<T>(this ICollection<T> list, T element)
        {
            // Uses the collection's own Contains and Remove, so with duplicates only one
            // occurrence is removed per call.
            if (list.Contains(element))
                list.Remove(element);
            else
                list.Add(element);            
        }
    }

    /// <summary>
    /// Erweiterungsmethoden für die allgemeine <see cref="List{T}"/> Schnittstelle.
    /// </summary>
    public static class ListEx
    {
        /// <summary>
        /// Liste vereinigen, Duplikate werden toleriert durch Sortieren!
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="l1"></param>
        /// <param name="l2"></param>
        /// <param name="comparer"></param>
        public static void UnionEx<T>(this List<T> l1, List<T> l2, IComparer<T> comparer)
        {
            // Both lists are sorted in place, l2 included, and l2 is then appended without
            // removing duplicates; l1 [3, 1] and l2 [2] leave l1 as [1, 3, 2], which is not sorted
            // as a whole.
            l1.Sort(comparer);
            l2.Sort(comparer);
            l1.AddRange(l2);
        }

        /// <summary>
        /// Entfernt Objekt(e) anhand der <see cref="IComparable{T}"/> Schnittstelle von der Liste
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="tests"></param>
        public static void RemoveAll<T>(this IList<T> list, params T[] tests)
        where T:IComparable
        {
            // Runs backwards so RemoveAt does not shift elements that are still to be checked, and
            // stops at the first matching test so each element is removed at most once; null tests
            // match null elements.
            for (int i = list.Count - 1; i >= 0; i--)
                foreach (var t in tests)
                    if (((t == null)&&(list[i]==null))||((t != null)&&(list[i]!=null)&&t.Equals(list[i])))
                    {
                        list.RemoveAt(i);
                        break;
                    }
        }
    }


    /// <summary>
    /// Erweiterungsmethoden für Arrays.
    /// </summary>
    public static class ArrayEx
    {
        /// <summary>
        /// Vereinigt zwei Arrays eines Typen.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="l1"></param>
        /// <param name="l2"></param>
        /// <param name="comparer"></param>
        /// <returns></returns>
        public static T[] UnionEx<T>(this T[] l1, T[] l2, IComparer<T> comparer )
        {
            // The caller's l1 is sorted in place, because BinarySearch needs it sorted by the same
            // comparer. Elements of l2 are checked only against l1, so duplicates within l2 are
            // all added: l1 [3, 1] and l2 [2, 2, 3] give [1, 3, 2, 2].
            Array.Sort(l1, comparer);
            var list = new List<T>(l1);
            foreach (var e in l2)
                if (Array.BinarySearch(l1, e, comparer) < 0)
                    list.Add(e);
            return list.ToArray();
        }
    }
}
