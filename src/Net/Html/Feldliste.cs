/*
 * Collects form fields in insertion order, each tagged with an optional area name, and can regroup
 * them by area. Bereiche builds a new dictionary on every read, so changes to that dictionary do
 * not reach the stored list, though the Element objects themselves are shared.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NORDEREN.Net.Html
{
    public class Feldliste : IEnumerable<Feldliste.Element>
    {
        #region definitions

        private List<Element> Felder = new List<Element>();

        #endregion

        #region classes

        public class Element
        {
            public string Bereich { get; set; }
            public HtmlFeld Feld { get; set; }
            public Element(string Bereich, HtmlFeld Feld)
            {
                this.Bereich = Bereich;
                this.Feld = Feld;
            }
        }

        #endregion

        #region properties

        public Dictionary<string, List<Element>> Bereiche
        {
            get
            {
                Dictionary<string, List<Element>> rtn = new Dictionary<string, List<Element>>();
                foreach (Element e in Felder)
                {
                    // Fields without an area are grouped under the empty string, and each group
                    // keeps the original order.
                    string key = e.Bereich ?? "";
                    if (!rtn.ContainsKey(key))
                        rtn.Add(key, new List<Element>());
                    rtn[key].Add(e);
                }
                return rtn;
            }
        }

        #endregion

        #region methods

        public void Add(HtmlFeld feld, string Bereich = null)
        {
            // Null fields are rejected, so every stored Element has a Feld.
            if (feld == null)
                throw new ArgumentNullException("feld", "Feld darf nicht null sein!");
            Felder.Add(new Element(Bereich, feld));
        }

        #endregion

        #region interfaces

        public IEnumerator<Feldliste.Element> GetEnumerator()
        {
            // Adding fields while enumerating throws, because the loop walks the underlying List.
            foreach (Element e in Felder)
                yield return e;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
