/*
 * Builds ListDictionary instances from paired arrays or from a single pair, and wraps one so keys
 * can be removed.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;

namespace NORDEREN.Collections
{
    [DebuggerNonUserCode]
    public class ListDictionaryHelper
    {
        private ListDictionary document;
        public ListDictionary Document
        {
            get { return document; }
            set { document = value; }
        }

        public static ListDictionary? Create(object[]? keys, object?[]? values)
        {
            // Null arrays return null. Arrays of different length throw, and a repeated key makes
            // ListDictionary.Add throw.
            if (keys == null || values == null) return null;
            if (keys.Length != values.Length) throw new ArgumentException(
                "keys und values müssen die gleiche Länge haben.");
            var l = new ListDictionary();
            // Keys and values are paired by index, keys[i] with values[i].
            for (var i = 0; i < keys.Length; i++)
                l.Add(keys[i], values[i]);
            return l;
        }

        public static ListDictionary? Create(object key, object? value)
        {
            var l = new ListDictionary
            {
                { key, value }
            };
            return l;
        }

        public ListDictionaryHelper(ListDictionary Document)
        {
            document = Document;
        }

        public void Delete(object key)
        {
            Document.Remove(key);
        }
    }
}
