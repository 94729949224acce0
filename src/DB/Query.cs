/*
 * Builds a SQL filter by appending AND clauses to a base query and collecting each search value as
 * a named parameter, then runs the result on a connection. Each add method turns one kind of
 * search input (single text, number list, value list with wildcards, range) into a clause. The
 * values go through AddSqlP, which names them @0, @1 and so on in one shared dictionary. Expanded
 * produces the final text, ParamsArray flattens the parameters, and Execute hands both to the
 * connection. Create the struct through its constructor, since a default instance has a null
 * builder and null collections.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Linq;
using NORDEREN.Collections;

namespace NORDEREN.DB
{
    /// <summary>
    /// Einfacher Builder für Datenbankabfragen, erlaubt das Anhängen verschiedener Teil-Abfragen die dann in <see cref="Expanded" /> zu einer Gesamtabfrage zusammengesetzt werden. Parameter werden automatisch als hängende Parameter angehängt.
    /// </summary>
    public struct Query
    {
        /// <summary>
        /// Holds the SQL text; every add method appends ' AND ...', so the base query needs a WHERE
        /// clause with at least one condition (for example WHERE 1=1) for the result to be valid.
        /// The builder and dictionary are reference types, so copies of this struct share them and
        /// clauses added through one copy show up in the others.
        /// </summary>
        private StringBuilder Text;
        private Dictionary<string, object> SqlParameters;
        private List<object> StrParameters;

        /// <summary>
        /// Mit einer Basis-Abfrage und optionalen Parametern wird diese Abfrage initialisiert, es können so auch komplexe Parametrisierte Basis-Abfragen bereit gestellt werden (z.B. als PreparedStatement)
        /// </summary>
        /// <param name="BaseQuery"></param>
        public Query(string BaseQuery, Dictionary<string, object> Parameter = null)
        :this()
        {
            Text = new StringBuilder(BaseQuery);
            if(Parameter != null)
                SqlParameters = new Dictionary<string, object>(Parameter);
            else
                SqlParameters = new Dictionary<string, object>();
            StrParameters = new List<object>();
        }

        String AddSqlP(object val)
        {
            var paramName = String.Format("@{0}",SqlParameters.Count);
            SqlParameters.Add(paramName, val);
            return paramName;
        }

        private object[] ParamsArray
        {
            get 
            {
                if (SqlParameters == null)
                    return null;
                // Flattens to alternating name and value, so {@0: 'A', @1: 'B'} becomes ['@0',
                // 'A', '@1', 'B']; a default struct with no dictionary gives null.
                var dyns = new object[SqlParameters.Count*2]; 
                int i=0;
                foreach(var p in SqlParameters.Keys)
                {
                    dyns[i++]=p;
                    dyns[i++]=SqlParameters[p];
                }
                return dyns;
            }
        }

        /// <summary>
        /// Gibt die entgültige Abfrage als String zurück, nibcht zu empfehlen, da anhängende Parameter noch nicht in ihre Werte expandiert wurden.
        /// </summary>
        public String Expanded
        {
            // String.Format treats braces in the SQL text as format items, so literal braces in
            // the query must be written doubled.
            get { return String.Format(Text.ToString(), StrParameters.ToArray());}
        }

        /// <summary>
        /// Benutzt eine gegebene Datenbankverbindung, um die Abfrage auszuführen.
        /// </summary>
        /// <param name="Connection"></param>
        /// <returns></returns>
        public DataTable Execute(IDbConnection Connection)
        {            
            return Connection.Fill(Expanded, ParamsArray);        
        }

        /// <summary>
        /// Art des Textvergleichs von den Werten.
        /// </summary>
        public enum Match { 
            /// <summary>
            /// Genaue Übereinstimmung
            /// </summary>
            Exact, 
            /// <summary>
            /// Genaue Übereinstimmung am Anfang des Textes
            /// </summary>
            Left,            
            /// <summary>
            /// Genaue Übereinstimmung am Ende des Textes
            /// </summary>
            Right,
            /// <summary>
            /// Position innerham des Textes ist egal.
            /// </summary>
            Exists };
        /// <summary>
        /// Anhängen eines Wertvergleichs für das gegebene Atribut an die Abfrage, die Art des Vergleichs kann mit <paramref name="match"/> bestimmt werden.
        /// </summary>
        /// <param name="Attribut"></param>
        /// <param name="Wert"></param>
        /// <param name="match"></param>
        public void addString(string Attribut, string Wert, Match match = Match.Exact)
        {
            // A blank column name or value adds nothing, so empty search fields leave the query
            // unfiltered; the column name goes into the SQL text as it is, and only the value
            // becomes a parameter.
            if (string.IsNullOrWhiteSpace(Attribut) || string.IsNullOrWhiteSpace(Wert))
                return;

            Wert = NORDEREN.Sys.StringEx.Filter(Wert, "%".ToCharArray(), false);
            switch (match)
            {
                case Match.Exact:
                    Text.AppendFormat(" AND {0}={1}", Attribut, AddSqlP(Wert));
                    break;
                case Match.Left:
                    // Example: addString("Name", "Ab", Match.Left) appends ' AND Name LIKE @0'
                    // with @0 = 'Ab%'; Right and Exists put the '%' before the value or around it
                    // instead.
                    Text.AppendFormat(" AND {0} LIKE {1}", Attribut, AddSqlP(String.Format("{0}%", Wert)));
                    break;
                case Match.Right:
                    Text.AppendFormat(" AND {0} LIKE {1}", Attribut, AddSqlP(String.Format("%{0}", Wert)));
                    break;
                case Match.Exists:
                    Text.AppendFormat(" AND {0} LIKE {1}", Attribut, AddSqlP(String.Format("%{0}%", Wert)));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Anhängen eines Vergleichs des Attributes mit einer Liste von Zahlenwerten, die Liste muss als Komma getrennter String übergeben werden.
        /// </summary>
        /// <param name="Attribut"></param>
        /// <param name="Werte"></param>
        public void addNummern(string Attribut, string Werte)
        {
            if (!String.IsNullOrEmpty(Werte))
            {
                var Namen = new List<String>();
                // Every comma-separated entry is trimmed and stored as its own string parameter:
                // '1, 2,3' appends ' AND Nr IN (@0,@1,@2)' with the values '1', '2' and '3'.
                foreach (var Nummer in Werte.Split(','))
                    Namen.Add(AddSqlP(Nummer.Trim()));
                var NummernString = Namen.Concatenate(",");
                Text.AppendFormat(" AND {0} IN ({1})", Attribut, NummernString);
            }
        }

        /// <summary>
        /// Anhängen eines Vergleichs des Attributes mit einer Liste von alphanumerischen Werten, die Liste muss als Komma getrennter String übergeben werden.
        /// </summary>
        /// <param name="Attribut"></param>
        /// <param name="Werte"></param>
        /// <param name="isText"></param>
        public void addMenge(string Attribut, string Werte, bool isText = true)
        {
            if (string.IsNullOrEmpty(Werte))
                return;

            var Elements = Werte.Split(',');
            var Terms = new List<String>();
            foreach (var EinzelWert in Elements)
            {
                // Every entry is trimmed; entries with a wildcard have '?' mapped to '_' and '*'
                // to '%'. Example: 'A*, B' gives ' AND (X LIKE @0 OR X=@1)' with @0 = 'A%'
                // and @1 = 'B'.
                if (("*%?_".ToCharArray()).Any(c => EinzelWert.Contains(c)))
                {
                    Terms.Add(String.Format("{0} LIKE {1}", Attribut, AddSqlP(EinzelWert.Trim().Replace('?','_').Replace('*','%'))));
                }
                else
                {
                    Terms.Add(String.Format("{0}={1}", Attribut, AddSqlP(EinzelWert.Trim())));
                }
            }

            Text.Append(" AND ("+Terms.Concatenate(" OR ")+")");
        }

        /// <summary>
        /// Anhängen eines Vergleichs des Attributes mit einem Zahlenintervall, die Syntax des Intervall muss folgendem entsprechen: [Von]-[Bis] wobei nur der Anfang oder das Ende wegfallen können, dann wird bis zum Anfang bzw. ab dem Ende gefiltert.
        /// </summary>
        /// <param name="Attribut"></param>
        /// <param name="Parameter"></param>
        public void addBereich(string Attribut, string Parameter)
        {
            if (Parameter == null)
                return;            
            Parameter = Parameter.Trim();
            if (String.IsNullOrEmpty(Parameter))
                return;

            // The first '-' decides the form: '7' gives '= 7', '-5' gives '<= 5', '5-' gives '>=
            // 5', and '10-20' gives BETWEEN '10' AND '20'; values stay strings and are not trimmed
            // around the dash.
            var i = Parameter.IndexOf('-');
            if(i<0)  Text.AppendFormat(" AND {0} = {1}", Attribut, AddSqlP(Parameter));            
            if (i == 0) Text.AppendFormat(" AND {0} <= {1}", Attribut, AddSqlP(Parameter.Substring(1)));
            if (i > 0) if (i == Parameter.Length - 1) Text.AppendFormat(" AND {0} >= {1}", Attribut, AddSqlP(Parameter.Substring(0, Parameter.Length - 1))); else
                {
                    // With more than one dash only the first two parts are used, so '1-2-3'
                    // filters BETWEEN '1' AND '2'.
                    var Teile = Parameter.Split('-');
                    Text.AppendFormat(" AND {0} BETWEEN {1} AND {2}", Attribut, AddSqlP(Teile[0]), AddSqlP(Teile[1]));
                }
        }
    }
}
