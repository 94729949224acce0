/*
 * Wraps a non-generic dictionary; Delete removes keys from whichever dictionary Document currently
 * holds.
 */
using System.Collections;
using System.Diagnostics;

namespace NORDEREN.Collections
{
    [DebuggerNonUserCode]
    public class IDictionaryHelper(IDictionary Document)
    {
        private IDictionary document = Document;
        public IDictionary Document
        {
            get { return document; }
            set { document = value; }
        }

        public void Delete(object key)
        {
            Document.Remove(key);
        }
    }
}
