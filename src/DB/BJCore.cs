using NORDEREN.Collections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using Microsoft.Data.SqlClient;
using BJC = NORDEREN.Collections.IEnumerableEx;
using NORDEREN.Sys;

namespace NORDEREN.DB
{
    #region SQL
    /// <summary>
    /// Stellt Konversionen zu anderen Klassen bereit.
    /// </summary>
    public static class DbProviderFactoryExtension
    {
        /// <summary>
        /// Erstellt ein <see cref="DbCommand"/> für die angegebene Datenbankverindung
        /// </summary>
        /// <param name="f">Die <see cref="DbProviderFactory"/> für die der <b>Command</b> benötigt wird</param>
        /// <param name="strSQL">Der SQL-Befehl</param>
        /// <returns>Ein <see cref="DbCommand"/></returns>
        public static DbCommand CreateCommand(this DbProviderFactory f, string strSQL)
        {
            DbCommand dc = f.CreateCommand();
            dc.CommandText = strSQL;
            return dc;
        }

        public static DbDataAdapter CreateDataAdapter(this DbProviderFactory f, DbCommand SelectCommand)
        {
            DbDataAdapter da = f.CreateDataAdapter();
            da.SelectCommand = SelectCommand;
            return da;
        }
    }
    #endregion

    #region DataTable
    public static class DataTableExtension
    {
        /// <summary>
        /// Erstellt aus dem angegebenen DataTable eine List
        /// </summary>
        /// <typeparam name="T">Der Datentyp</typeparam>
        /// <param name="dt">Die Eingangs-DataTable</param>
        /// <param name="col">Die DataColumn aus der gelesen werden soll</param>
        /// <param name="AllowNull">Bestimmt ob NULL-Objekte hinzugefügt werden sollen</param>
        /// <returns>ein List(Of T)</returns>
        public static List<T> AsList<T>(this DataTable dt, DataColumn col, bool AllowNull = false) { return col.AsList<T>(AllowNull); }

        /// <summary>
        /// Erstellt aus dem angegebenen DataTable eine List
        /// </summary>
        /// <typeparam name="T">Der Datentyp</typeparam>
        /// <param name="dt">Die Eingangs-DataTable</param>
        /// <param name="col">Die Spalte aus der gelesen werden soll</param>
        /// <param name="AllowNull">Bestimmt ob NULL-Objekte hinzugefügt werden sollen</param>
        /// <returns>ein List(Of T)</returns>
        public static List<T> AsList<T>(this DataTable dt, string col, bool AllowNull = false) { return AsList<T>(dt, dt.Columns[col], AllowNull); }

        /// <summary>
        /// Erstellt aus dem angegebenen DataTable eine List
        /// </summary>
        /// <typeparam name="T">Der Datentyp</typeparam>
        /// <param name="dt">Die Eingangs-DataTable</param>
        /// <param name="col">Die Spalte aus der gelesen werden soll</param>
        /// <param name="AllowNull">Bestimmt ob NULL-Objekte hinzugefügt werden sollen</param>
        /// <returns>ein List(Of T)</returns>
        public static List<T> AsList<T>(this DataTable dt, int col, bool AllowNull = false) { return AsList<T>(dt, dt.Columns[col], AllowNull); }

        /// <summary>
        /// Erstellt aus dem angegebenen DataTable eine List
        /// </summary>
        /// <typeparam name="T">Der Datentyp</typeparam>
        /// <param name="dt">Die Eingangs-DataTable</param>
        /// <param name="AllowNull">Bestimmt ob NULL-Objekte hinzugefügt werden sollen</param>
        /// <returns>ein List(Of T)</returns>
        public static List<T> AsList<T>(this DataTable dt, bool AllowNull = false) { return AsList<T>(dt, dt.Columns[0], AllowNull); }

        /// <summary>
        /// Erstellt aus dem angegebenen DataTable eine List von Tuples
        /// </summary>
        /// <typeparam name="T">Der Datentyp</typeparam>
        /// <param name="table">Die Eingangs-DataTable</param>
        /// <returns>Eine List(Of Tuple)</returns>
        /// <exception cref="InvalidOperationException">Wenn das Verhältnis von Spalten in DataTable zu Typ Kopmonenten nicht 1:1 ist!</exception>
        public static List<T> AsTupleList<T>(this DataTable table)
        {
            var tupleType = typeof(T);

            // Validate if T is a ValueTuple with the correct number of elements
            if (!tupleType.IsGenericType || !tupleType.FullName.StartsWith("System.ValueTuple"))
            {
                throw new InvalidOperationException("T must be a ValueTuple type.");
            }

            var tupleFields = tupleType.GetGenericArguments();

            if (tupleFields.Length != table.Columns.Count)
            {
                throw new InvalidOperationException("The number of tuple fields must match the number of DataTable columns.");
            }

            return table
                .AsEnumerable()
                .Select(r =>
                {
                    var values = tupleFields.Select((fieldType, index) =>
                    {
                        var value = r[index];

                        if (value == DBNull.Value && Nullable.GetUnderlyingType(fieldType) != null)
                        {
                            return null;
                        }

                        return Convert.ChangeType(value, Nullable.GetUnderlyingType(fieldType) ?? fieldType);
                    }).ToArray();

                    // Construct the tuple directly.
                    return (T)Activator.CreateInstance(tupleType, values);
                })
                .ToList();
        }



        /// <summary>
        /// Erstellt aus einem zweispaltigen Datatable ein Dictionary(of x,y)
        /// </summary>
        /// <typeparam name="T">Der x-Datentyp</typeparam>
        /// <typeparam name="U">Der y-Datentyp</typeparam>
        /// <param name="dt">Die zweispaltige Eingangs-DataTable</param>
        /// <param name="col1">Die Spalte mit allen x-Werten</param>
        /// <param name="col2">Die Spalte mit allen y-Werten</param>
        /// <param name="DiscardDuplicates">Gibt an, ob Duplikate stillscheigend übergangen (true) oder geworfen (false) werden sollen</param>
        /// <returns>Ein Dictionary(of T,U)</returns>
        public static Dictionary<T, U> AsDictionary<T, U>(this DataTable dt, DataColumn col1, DataColumn col2, bool DiscardDuplicates = false)
        {
            var ret = new Dictionary<T, U>();
            foreach (DataRow r in dt.Rows)
            {
                if (!DBNull.Value.Equals(r[col1]))
                {
                    var k = (T)Convert.ChangeType(r[col1], typeof(T));
                    if (!DiscardDuplicates || !ret.ContainsKey(k)) ret.Add(k, (U)Convert.ChangeType(r[col2], typeof(U)));
                }
            }
            return ret;
        }

        /// <summary>
        /// Erstellt aus einem zweispaltigen Datatable ein Dictionary(of x,y)
        /// </summary>
        /// <typeparam name="T">Der x-Datentyp</typeparam>
        /// <typeparam name="U">Der y-Datentyp</typeparam>
        /// <param name="dt">Die zweispaltige Eingangs-DataTable</param>
        /// <param name="col1">Der Name der Spalte mit allen x-Werten</param>
        /// <param name="col2">Der Name der Spalte mit allen y-Werten</param>
        /// <returns>Ein Dictionary(of T,U)</returns>
        public static Dictionary<T, U> AsDictionary<T, U>(this DataTable dt, string col1, string col2) { return AsDictionary<T, U>(dt, dt.Columns[col1], dt.Columns[col2]); }

        /// <summary>
        /// Erstellt aus einem zweispaltigen Datatable ein Dictionary(of x,y)
        /// </summary>
        /// <typeparam name="T">Der x-Datentyp</typeparam>
        /// <typeparam name="U">Der y-Datentyp</typeparam>
        /// <param name="dt">Die zweispaltige Eingangs-DataTable</param>
        /// <param name="col1">Die Spalte mit allen x-Werten</param>
        /// <param name="col2">Die Spalte mit allen y-Werten</param>
        /// <returns>Ein Dictionary(of T,U)</returns>
        public static Dictionary<T, U> AsDictionary<T, U>(this DataTable dt, int col1, int col2) { return dt.AsDictionary<T, U>(dt.Columns[col1], dt.Columns[col2]); }

        /// <summary>
        /// Erstellt aus einem zweispaltigen Datatable ein Dictionary(of x,y)
        /// </summary>
        /// <typeparam name="T">Der x-Datentyp</typeparam>
        /// <typeparam name="U">Der y-Datentyp</typeparam>
        /// <param name="dt">Die zweispaltige Eingangs-DataTable</param>
        /// <returns>Ein Dictionary(of T,U)</returns>
        public static Dictionary<T, U> AsDictionary<T, U>(this DataTable dt) { return dt.AsDictionary<T, U>(dt.Columns[0], dt.Columns[1]); }


        /// <summary>
        /// Erstellt aus einem zweispaltigen Datatable ein Dictionary(of x,y). Doppelte Schlüssel können stillschweigend übergangen werden..
        /// </summary>
        /// <typeparam name="T">Der x-Datentyp</typeparam>
        /// <typeparam name="U">Der y-Datentyp</typeparam>
        /// <param name="dt">Die zweispaltige Eingangs-DataTable</param>
        /// <returns>Ein Dictionary(of T,U)</returns>
        public static Dictionary<T, U> AsDictionary<T, U>(this DataTable dt, bool DiscardDuplicates = false) { return dt.AsDictionary<T, U>(dt.Columns[0], dt.Columns[1], DiscardDuplicates); }

        /// <summary>
        /// Erstellt aus dem angegebenen DataTable ein Dictionary(String,Tsource)
        /// </summary>
        /// <typeparam name="T">Der Zieldatentyp</typeparam>
        /// <param name="dt">Die Eingangstabelle</param>
        /// <param name="row">Die zu übernehmende Zeile</param>
        public static Dictionary<string, T> Ceiling<T>(this DataTable dt, int row = 0)
        {
            if (dt.Rows.Count <= row) throw new ArgumentOutOfRangeException(row == 0 ? "Tabelle enthält keine erste Zeile!" : "Tabelle enthält keine Zeile " + row + "!");
            Dictionary<string, T> ret = new Dictionary<string, T>();
            foreach (DataColumn c in dt.Columns)
                ret.Add(c.ColumnName, (T)Convert.ChangeType(dt.Rows[row][c], typeof(T)));
            return ret;
        }

        #region BulkInserts

        /// <summary>
        /// Führt einen <b>BulkInsert</b> durch
        /// </summary>
        /// <param name="dt">Die <b>DataTable</b>, die Eingefügt werden soll</param>
        /// <param name="Connection">Die <see cref="IDbConnection"/>, die benutzt werden soll</param>
        /// <param name="TableName">Der Name der Tabelle in MS-SQl, in die eingefügt werden soll</param>
        /// <param name="Mapping">(Optional) Ein Mapping der Form <code>{{"Sourcspalte1", "Zielspalte1"}, {"Sourcspalte2", "Zielspalte2"}}</code> der die Sourcespalten an das Schema ond Tabelle mapt.
        /// <para>Default: 1:1 Übernahme (aka Sourcspalte1 nach Zielspalte1)</para>
        /// </param>
        [Obsolete("Nutzt intern System.Data.SqlClient oder Microsoft.Data.SqlClient und scheitert sonst! Bitte die spezifische Überladung benutzen!")]
        public static void BulkInsert(this DataTable dt, IDbConnection Connection, string TableName, Dictionary<string, string> Mapping = null) { dt.BulkInsert(Connection, TableName, null, Mapping); }

        /// <summary>
        /// Führt einen <b>BulkInsert</b> durch
        /// </summary>
        /// <param name="dt">Die <b>DataTable</b>, die Eingefügt werden soll</param>
        /// <param name="Connection">Die <see cref="IDbConnection"/>, die benutzt werden soll</param>
        /// <param name="tableName">Der Name der Tabelle in MS-SQl, in die eingefügt werden soll</param>
        /// <param name="t">Eine <see cref="IDbTransaction"/>, die verwendet werden soll, oder <c>null</c></param>
        /// <param name="timeout">Das Timeout in Sekunden</param>
        /// <param name="mapping">(Optional) Ein Mapping der Form <code>{{"Sourcspalte1", "Zielspalte1"}, {"Sourcspalte2", "Zielspalte2"}}</code> der die Sourcespalten an das Schema ond Tabelle mapt.
        /// <para>Default: 1:1 Übernahme (aka Sourcspalte1 nach Zielspalte1)</para>
        /// </param>
        /// <param name="mappingUmdrehen">Gibt an, ob Schlüssel und Wert des Mappings vertauscht werden sollen</param>
        [Obsolete("Nutzt intern System.Data.SqlClient oder Microsoft.Data.SqlClient und scheitert sonst! Bitte die spezifische Überladung benutzen! Diese Funktion wird langfristig abgeschafft!")]
        public static async System.Threading.Tasks.Task BulkInsertAsync(this DataTable dt, IDbConnection Connection, string tableName, IDbTransaction t, int timeout, Dictionary<string, string> mapping = null, bool mappingUmdrehen = false)
        {
            switch (Connection)
            {
                case System.Data.SqlClient.SqlConnection sys_con:
                    if (t is not null && t is not System.Data.SqlClient.SqlTransaction) throw new ArgumentException("Connection und Transaction müssen aus dem gleichen Namespace stammen (System|Microsoft).Data.SqlClient", nameof(t));
                    await dt.BulkInsertAsync(sys_con, tableName, t as System.Data.SqlClient.SqlTransaction, timeout, mapping, mappingUmdrehen);
                    break;

                case Microsoft.Data.SqlClient.SqlConnection ms_con:
                    if (t is not null && t is not Microsoft.Data.SqlClient.SqlTransaction) throw new ArgumentException("Connection und Transaction müssen aus dem gleichen Namespace stammen (System|Microsoft).Data.SqlClient", nameof(t));
                    await dt.BulkInsertAsync(ms_con, tableName, t as Microsoft.Data.SqlClient.SqlTransaction, timeout, mapping, mappingUmdrehen);
                    break;
                default:
                    throw new NotSupportedException("BulkInsertAsync funktioniert nur für System.Data.SqlClient und Microsoft.Data.SqlClient!");
            }
        }
        /// <summary>
        /// Führt einen <b>BulkInsert</b> durch
        /// </summary>
        /// <param name="dt">Die <b>DataTable</b>, die Eingefügt werden soll</param>
        /// <param name="Connection">Die <see cref="IDbConnection"/>, die benutzt werden soll</param>
        /// <param name="tableName">Der Name der Tabelle in MS-SQl, in die eingefügt werden soll</param>
        /// <param name="t">Eine <see cref="IDbTransaction"/>, die verwendet werden soll, oder <c>null</c></param>
        /// <param name="mapping">(Optional) Ein Mapping der Form <code>{{"Sourcspalte1", "Zielspalte1"}, {"Sourcspalte2", "Zielspalte2"}}</code> der die Sourcespalten an das Schema ond Tabelle mapt.
        /// <para>Default: 1:1 Übernahme (aka Sourcspalte1 nach Zielspalte1)</para>
        /// </param>
        /// <param name="mappingUmdrehen">Gibt an, ob Schlüssel und Wert des Mappings vertauscht werden sollen</param>
        [Obsolete("Nutzt intern System.Data.SqlClient oder Microsoft.Data.SqlClient und scheitert sonst! Bitte die spezifische Überladung benutzen! Diese Funktion wird langfristig abgeschafft!")]
        public static void BulkInsert(this DataTable dt, IDbConnection Connection, string tableName, IDbTransaction t, Dictionary<string, string> mapping = null, bool mappingUmdrehen = false)
        {
            switch (Connection)
            {
                case System.Data.SqlClient.SqlConnection sys_con:
                    if (t != null && !(t is System.Data.SqlClient.SqlTransaction)) throw new Exception("Connection und Transaction müssen aus dem gleichen Namespace stammen (System|Microsoft).Data.SqlClient");
                    dt.BulkInsert(sys_con, tableName, t as System.Data.SqlClient.SqlTransaction, mapping, mappingUmdrehen);
                    break;
                case Microsoft.Data.SqlClient.SqlConnection ms_con:
                    if (t != null && !(t is Microsoft.Data.SqlClient.SqlTransaction)) throw new Exception("Connection und Transaction müssen aus dem gleichen Namespace stammen (System|Microsoft).Data.SqlClient");
                    dt.BulkInsert(ms_con, tableName, t as Microsoft.Data.SqlClient.SqlTransaction, mapping, mappingUmdrehen);
                    break;
                default:
                    throw new Exception("BulkInsert funktioniert nur für System.Data.SqlClient und Microsoft.Data.SqlClient!");
            }
        }

        /// <summary>
        /// Private Subfunktion zum Vereinheitlichen der Mappings
        /// </summary>
        private static Dictionary<string, string> BulkSetupMapping(DataTable dt, Dictionary<string, string> mapping)
        {
            if (mapping is null)
                mapping = new Dictionary<string, string>();

            if (mapping.Count < 1)
            {
                foreach (DataColumn dc in dt.Columns)
                    mapping.Add(dc.ColumnName, dc.ColumnName);
            }
            return mapping;
        }



        /// <summary>
        /// Löscht aus einer datatable alle entsprechende Zeilen
        /// </summary>
        /// <param name="Predicate">Eine Funktion, die true liefert, wenn die eine Datenreihe entfernt werden soll</param>
        /// <returns>Die Anzahl der Entfernten Zeilen</returns>
        public static int RemoveRows(this DataTable dt, Func<DataRow, bool> Predicate)
        {
            int cnt = dt.Rows.Count;
            for (int i = dt.Rows.Count - 1; i >= 0; i--)
                if (Predicate(dt.Rows[i]))
                    dt.Rows.Remove(dt.Rows[i]);
            return cnt - dt.Rows.Count;
        }
        #endregion


        /// <summary>
        /// Exports a DataTable to a CSV
        /// </summary>
        /// <param name="Filename">Der Dateiname. Standard ist eine Temporäre Datei</param>
        /// <param name="Textmarker">Der Textmarker zwischen Text-Feldern</param>
        /// <param name="Append">Soll die Datei erweitert werden?</param>
        /// <param name="Header">Der die oberste, angegebene Zeile. Verwendet es null, wird die Header aus den Spaltennamen erstellt.</param>
        /// <param name="AllowedColumns">Eine Liste mit den Namen der Spalten, die übernommen werden sollen oder null für alle Spalten.</param>
        /// <param name="AllowRow">Eine Funktion, deren Rückgabewert bestimmt, ob die angegebene Zeile akzeptiert wird.</param>
        public static string SaveCsv(this DataTable dt, string Filename = null, string Textmarker = "\"",
                                   bool Append = false, string Header = null, string[] AllowedColumns = null,
                                   Func<DataRow, bool> AllowRow = null)
        {
            if (Filename is null) Filename = Path.GetTempFileName();
            using (FileStream fs = new FileStream(Filename, (Append) ? FileMode.Append : FileMode.Create))
            {
                dt.SaveCsv(fs, Textmarker, Header, AllowedColumns, AllowRow);
            }
            return Filename;
        }

        /// <summary>
        /// Exports a DataTable to a CSV
        /// </summary>
        /// <param name="Textmarker">Der Textmarker zwischen Text-Feldern</param>
        /// <param name="Header">Der die oberste, angegebene Zeile. Verwendet es null, wird die Header aus den Spaltennamen erstellt.</param>
        /// <param name="AllowedColumns">Eine Liste mit den Namen der Spalten, die übernommen werden sollen oder null für alle Spalten.</param>
        /// <param name="AllowRow">Eine Funktion, deren Rückgabewert bestimmt, ob die angegebene Zeile akzeptiert wird.</param>
        public static void SaveCsv(this DataTable dt, Stream target, string Textmarker = "\"", string Header = null,
                                   string[] AllowedColumns = null, Func<DataRow, bool> AllowRow = null)
        {
            StreamWriter sw = new StreamWriter(target, System.Text.Encoding.UTF8);
            // Die Spaltenkoeffs ermitteln
            if (AllowedColumns != null) AllowedColumns = AllowedColumns.Select(s => s.ToLowerInvariant()).ToArray();
            // Die letzte übernommene Spalte endet ohne Trennzeichen
            int last = dt.Columns.Count - 1;
            while (AllowedColumns != null && last >= 0 && !AllowedColumns.Contains(dt.Columns[last].ColumnName.ToLowerInvariant())) last--;
            // Header erstellen
            if (Header == null)
            {
                // Standard: Headerinfo ist Spaltenname
                for (int i = 0; i < last; i++)
                {
                    if (AllowedColumns == null || AllowedColumns.Contains(dt.Columns[i].ColumnName.ToLowerInvariant()))
                        sw.Write(dt.Columns[i].ColumnName + ";");
                }
                sw.WriteLine(last >= 0 ? dt.Columns[last].ColumnName : "");
            }
            else if (!String.IsNullOrEmpty(Header))  // Wenn leer, dann kein Header!
                // Header verwenden
                sw.WriteLine(Header);
            // Alle Zeilen durchlaufen
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Prüfung ob Allowrow vorhanden
                if (AllowRow == null || AllowRow(dt.Rows[i]))
                {
                    // Alle Spalten durchlaufen...
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        if (AllowedColumns == null || AllowedColumns.Contains(dt.Columns[j].ColumnName.ToLowerInvariant()))
                        {
                            // Zeile extrahieren
                            string s = "";
                            if (dt.Rows[i][j] != null) s = dt.Rows[i][j].ToString();
                            // Nur Strings umrahmen
                            if (dt.Columns[j].DataType == typeof(string))
                                s = Textmarker + s.Replace("\"", "\"\"") + Textmarker;
                            // Trennzeichen einfügen
                            if (j < last) s += ";";
                            // Schreiben
                            sw.Write(s);
                        }
                    }
                    sw.WriteLine();
                }
            }
            sw.Flush();
        }

        /// <summary>
        /// Entfernt doppelte Zeilen aus dem DataTable
        /// </summary>
        /// <param name="dt">Das zu verarbeitende DataTable</param>
        /// <param name="ColumnNames">Die Spalten, die herangezogen werden sollen</param>
        public static DataTable RemoveDuplicates(this DataTable dt, params string[] ColumnNames)
        {
            // Step 1. Find Duplicate rows in Data Table
            Hashtable lHash = new Hashtable();
            ArrayList lArray = new ArrayList();

            foreach (DataRow r in dt.Rows)
            {
                string curr_key = BJC.Concatenate(ColumnNames, (s, f) => r[s].ToString() + (f ? "" : ","));

                if (lHash.Contains(curr_key)) lArray.Add(r);
                else lHash.Add(curr_key, string.Empty);
            }


            // Step 2. Remove Duplicate rows
            foreach (DataRow r in lArray) dt.Rows.Remove(r);
            return dt;
        }

        public static string AsHtml(this DataTable dt, string[] Columns = null)
        {
            if (dt is null || dt.Columns.Count == 0 || (Columns is not null && (Columns.Length == 0 || !Columns.Any(c => dt.Columns.Contains(c)))))
                return "";
            else
            {
                var sb = new System.Text.StringBuilder("<table>");
                var cols = new List<DataColumn>();
                //Spalten herausfinden
                if (Columns is null)
                    cols.AddRange(dt.Columns.Cast<DataColumn>());
                else
                    for (int i = 0; i < Columns.Length; i++)
                    {
                        if (dt.Columns.Contains(Columns[i]))
                            cols.Add(dt.Columns[Columns[i]]);
                    }
                // Header
                sb.Append("<tr>");
                for (int i = 0; i < cols.Count; i++)
                    sb.Append("<th>" + cols[i].ColumnName + "</th>");
                sb.Append("</tr>");
                // Werte
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    sb.Append("<tr>");
                    for (int j = 0; j < cols.Count; j++)
                        sb.Append("<td>" + dt.Rows[i][cols[j]].ToString() + "</td>");
                    sb.Append("</tr>");
                }
                sb.Append("</table>");
                return sb.ToString();
            }
        }
        #region Imports

        /// <summary>
        /// Importiert das Object in das DataTable
        /// </summary>
        /// <typeparam name="T">Der Objekttyp</typeparam>
        /// <param name="dt">Die Zieltabelle</param>
        /// <param name="source">Die Quelle</param>
        private static void ImportObject<T>(this DataTable dt, T source)
        {
            // Werttypen stehen in der einen Spalte "value", die CreateFromType anlegt
            if (typeof(T).IsValueType) { dt.Rows.Add(source); return; }
            PropertyInfo[] pi = typeof(T).GetProperties();
            var vals = new object[pi.Length];
            for (int i = 0; i < vals.Length; i++)
            {
                vals[i] = pi[i].GetValue(source);
            }
            DataRow dr = dt.NewRow();
            dr.ItemArray = vals;
            dt.Rows.Add(dr);
        }

        /// <summary>
        /// Erstellt ein DataTable bestehend aus einem Type mit zugehörigen Object als Row. Wird die Klasse verändert, wird die Tabelle invalid!
        /// </summary>
        /// <param name="dt">Quelldatatable</param>
        /// <param name="source">Sourceobjekt</param>
        public static void CreateFromObject<T>(this DataTable dt, T source)
        {
            CreateFromType<T>(dt);
            dt.ImportObject(source);
        }

        public static void CreateFromType<T>(this DataTable dt)
        {
            dt.Rows.Clear();
            dt.Columns.Clear();
            var t = typeof(T);
            if (t.IsArray) dt.Columns.Add("element", t.GetElementType());
            else if (t.IsValueType) dt.Columns.Add("value", t);
            else
            {
                PropertyInfo[] pi = typeof(T).GetProperties();
                foreach (PropertyInfo p in pi)
                    if (Nullable.GetUnderlyingType(p.PropertyType) is not null) dt.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType).UnderlyingSystemType);
                    else dt.Columns.Add(p.Name, p.PropertyType);
            }
        }

        public static void CreateFromList<T>(this DataTable dt, List<T> list)
        {
            CreateFromType<T>(dt);
            foreach (T o in list)
                dt.ImportObject(o);
        }
        #endregion

        #region Exports

        /// <summary>
        /// Konvertiert die angegebene Datatable in eine <b>Liste</b> mit dem angegebenen T-Spaltenschema.
        /// </summary>
        /// <typeparam name="T">Der Objekttyp</typeparam>
        /// <param name="dt">Die zu konvertierende Tabelle</param>
        /// <returns>Eine Liste</returns>
        public static List<T> ToObjects<T>(this DataTable dt)
        {
            var ret = new List<T>();
            foreach (DataRow dr in dt.Rows)
            {
                T item = GetItem<T>(dr);
                ret.Add(item);
            }
            return ret;
        }


        public static T GetItem<T>(DataRow dr)
        {
            T Item = Activator.CreateInstance<T>();
            foreach (DataColumn column in dr.Table.Columns)
            {
                foreach (PropertyInfo pro in typeof(T).GetProperties())
                {
                    if (pro.Name == column.ColumnName)
                        SetProperty(dr[column.ColumnName], Item, pro);
                }
            }
            return Item;
        }

        /// <summary>
        /// Setzt die angegebene Eigenschaft des angegebenen Objekts mit dem angegebenen Wert.
        /// </summary>
        /// <typeparam name="T">Der Klassentyp.</typeparam>
        /// <param name="value">Der vom Objekt zu übernehmende Wert.</param>
        /// <param name="target">Das Zielobjekt.</param>
        /// <param name="targetProp">Die Zieleigenschaft.</param>
        private static void SetProperty<T>(object value, T target, PropertyInfo targetProp)
        {
            if (value is null || DBNull.Value.Equals(value))
            {
                targetProp.SetValue(target, null);
            }
            else
            {
                // Den effektiven Ziel-Typ bestimmen (Nullable<T> → T)
                Type targetType = Nullable.GetUnderlyingType(targetProp.PropertyType)
                    ?? targetProp.PropertyType;

                object converted = value;

                if (targetType.IsEnum)
                {
                    if (value is null)
                    {
                        converted = Activator.CreateInstance(targetType);
                    }
                    else
                    {
                        // Erst als String parsen versuchen – robust bei Groß-/Kleinschreibung
                        string s = value.ToString();
                        try
                        {
                            converted = Enum.Parse(targetType, s, ignoreCase: true);
                        }
                        catch (ArgumentException)
                        {
                            // Fallback: numerischen Wert interpretieren
                            Type underlying = Enum.GetUnderlyingType(targetType);
                            object numeric = Convert.ChangeType(value, underlying);
                            converted = Enum.ToObject(targetType, numeric);
                        }
                    }
                }
                else
                {
                    // Standardkonvertierung für alle anderen Typen
                    converted = Convert.ChangeType(value, targetType);
                }

                targetProp.SetValue(target, converted);
            }
        }

        #endregion

        #region BulkInserts (Microsoft.Data.SqlClient)

        /// <summary>
        /// Führt einen <b>BulkInsert</b> über <see cref="Microsoft.Data.SqlClient.SqlBulkCopy"/> durch
        /// </summary>
        public static void BulkInsert(this DataTable dt, Microsoft.Data.SqlClient.SqlConnection connection, string tableName, Dictionary<string, string> mapping = null)
        {
            dt.BulkInsert(connection, tableName, (Microsoft.Data.SqlClient.SqlTransaction)null, mapping, false);
        }

        /// <summary>
        /// Führt einen asynchronen <b>BulkInsert</b> über <see cref="Microsoft.Data.SqlClient.SqlBulkCopy"/> durch
        /// </summary>
        public static async System.Threading.Tasks.Task BulkInsertAsync(this DataTable dt, Microsoft.Data.SqlClient.SqlConnection connection, string tableName, Microsoft.Data.SqlClient.SqlTransaction t, int timeout, Dictionary<string, string> mapping = null, bool mappingUmdrehen = false)
        {
            mapping = BulkSetupMapping(dt, mapping);
            using (var bc = new Microsoft.Data.SqlClient.SqlBulkCopy(connection, Microsoft.Data.SqlClient.SqlBulkCopyOptions.Default, t))
            {
                BulkSetupCopy(tableName, timeout, mapping, mappingUmdrehen, bc);
                await bc.WriteToServerAsync(dt);
            }
        }

        /// <summary>
        /// Führt einen <b>BulkInsert</b> über <see cref="Microsoft.Data.SqlClient.SqlBulkCopy"/> durch
        /// </summary>
        public static void BulkInsert(this DataTable dt, Microsoft.Data.SqlClient.SqlConnection connection, string tableName, Microsoft.Data.SqlClient.SqlTransaction t, Dictionary<string, string> mapping = null, bool mappingUmdrehen = false)
        {
            mapping = BulkSetupMapping(dt, mapping);
            using (var bc = new Microsoft.Data.SqlClient.SqlBulkCopy(connection, Microsoft.Data.SqlClient.SqlBulkCopyOptions.Default, t))
            {
                BulkSetupCopy(tableName, 30, mapping, mappingUmdrehen, bc);
                bc.WriteToServer(dt);
            }
        }

        /// <summary>
        /// Private Subfunktion zum Einrichten des <see cref="Microsoft.Data.SqlClient.SqlBulkCopy"/>
        /// </summary>
        private static void BulkSetupCopy(string tableName, int timeout, Dictionary<string, string> mapping, bool mappingUmdrehen, Microsoft.Data.SqlClient.SqlBulkCopy bc)
        {
            bc.BulkCopyTimeout = timeout;
            foreach (string key in mapping.Keys)
                bc.ColumnMappings.Add(mappingUmdrehen ? mapping[key] : key, mappingUmdrehen ? key : mapping[key]);
            bc.DestinationTableName = tableName;
        }
        #endregion

        #region BulkInserts (System.Data.SqlClient)

        /// <summary>
        /// Führt einen <b>BulkInsert</b> über <see cref="System.Data.SqlClient.SqlBulkCopy"/> durch
        /// </summary>
        public static void BulkInsert(this DataTable dt, System.Data.SqlClient.SqlConnection connection, string tableName, Dictionary<string, string> mapping = null)
        {
            dt.BulkInsert(connection, tableName, (System.Data.SqlClient.SqlTransaction)null, mapping, false);
        }

        /// <summary>
        /// Führt einen asynchronen <b>BulkInsert</b> über <see cref="System.Data.SqlClient.SqlBulkCopy"/> durch
        /// </summary>
        public static async System.Threading.Tasks.Task BulkInsertAsync(this DataTable dt, System.Data.SqlClient.SqlConnection connection, string tableName, System.Data.SqlClient.SqlTransaction t, int timeout, Dictionary<string, string> mapping = null, bool mappingUmdrehen = false)
        {
            mapping = BulkSetupMapping(dt, mapping);
            using (var bc = new System.Data.SqlClient.SqlBulkCopy(connection, System.Data.SqlClient.SqlBulkCopyOptions.Default, t))
            {
                BulkSetupCopy(tableName, timeout, mapping, mappingUmdrehen, bc);
                await bc.WriteToServerAsync(dt);
            }
        }

        /// <summary>
        /// Führt einen <b>BulkInsert</b> über <see cref="System.Data.SqlClient.SqlBulkCopy"/> durch
        /// </summary>
        public static void BulkInsert(this DataTable dt, System.Data.SqlClient.SqlConnection connection, string tableName, System.Data.SqlClient.SqlTransaction t, Dictionary<string, string> mapping = null, bool mappingUmdrehen = false)
        {
            mapping = BulkSetupMapping(dt, mapping);
            using (var bc = new System.Data.SqlClient.SqlBulkCopy(connection, System.Data.SqlClient.SqlBulkCopyOptions.Default, t))
            {
                BulkSetupCopy(tableName, 30, mapping, mappingUmdrehen, bc);
                bc.WriteToServer(dt);
            }
        }

        /// <summary>
        /// Private Subfunktion zum Einrichten des <see cref="System.Data.SqlClient.SqlBulkCopy"/>
        /// </summary>
        private static void BulkSetupCopy(string tableName, int timeout, Dictionary<string, string> mapping, bool mappingUmdrehen, System.Data.SqlClient.SqlBulkCopy bc)
        {
            bc.BulkCopyTimeout = timeout;
            foreach (string key in mapping.Keys)
                bc.ColumnMappings.Add(mappingUmdrehen ? mapping[key] : key, mappingUmdrehen ? key : mapping[key]);
            bc.DestinationTableName = tableName;
        }
        #endregion
    }

    /// <summary>
    /// Schnittstelle Zur Implementierung eines Imports in eine DataTable
    /// </summary>
    interface IDataTableImporter
    {
        DataTable CreateFromList<T>(List<T> list);
        DataTable CreateFromType<T>();
        DataTable CreateFromValue<T>(T value);
    }

    class ValueImporter : IDataTableImporter
    {
        public DataTable CreateFromList<T>(List<T> list)
        {
            DataTable dt = CreateFromType<T>();
            foreach (T e in list)
                dt.LoadDataRow(new object[] { e }, true);
            return dt;
        }
        public DataTable CreateFromValue<T>(T value)
        {
            DataTable dt = CreateFromType<T>();
            dt.LoadDataRow(new object[] { value }, true);
            return dt;

        }
        public DataTable CreateFromType<T>()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("value", typeof(T));
            return dt;
        }

    }
    class ObjectImporter : IDataTableImporter
    {
        public DataTable CreateFromList<T>(List<T> list)
        {
            return null;
        }
        public DataTable CreateFromType<T>()
        {
            DataTable dt = new DataTable();
            PropertyInfo[] pi = typeof(T).GetProperties();
            foreach (PropertyInfo p in pi)
                dt.Columns.Add(p.Name, p.PropertyType);
            return dt;
        }
        public DataTable CreateFromValue<T>(T value)
        {
            return null;
        }
    }
    #endregion

    #region DataColumn
    public static class DataColumnExtension
    {
        /// <summary>
        /// Erstellt aus der angegebenen DataColumn eine List
        /// </summary>
        /// <typeparam name="T">Der Datentyp</typeparam>
        /// <param name="col">Die <see cref="DataColumn">Eingabespalte</see></param>
        /// <param name="AllowNull">Bestimmt ob NULL-Objekte hinzugefügt werden sollen</param>
        /// <returns>ein List(Of T)</returns>
        public static List<T> AsList<T>(this DataColumn col, bool AllowNull = false)
        {
            var ret = new List<T>();
            // Mit LINQ kann man das hier extrem Performant lösen,
            // Allerdings nur Generics!!
            DataTable dt = col.Table;
            foreach (DataRow r in dt.Rows)
            {
                var isNull = DBNull.Value.Equals(r[col]);
                if (!isNull || AllowNull) ret.Add(isNull ? default(T) : (T)Convert.ChangeType(r[col], typeof(T)));
            }
            return ret;
        }
    }
    #endregion

    #region DataRow
    public static class DataRowExtension
    {
        public static bool OneIsEmpty(this DataRow row, params string[] ColumnNames)
        {
            foreach (string s in ColumnNames)
                if (row[s] is null || string.IsNullOrEmpty(row[s].ToString()))
                    return true;
            return false;
        }

        public static bool ContainsColumns(this DataRow row, params string[] ColumnNames) => row.Table.Columns.Contains(ColumnNames);

        public static Dictionary<string, T> Ceiling<T>(this DataRow row)
        {
            var ret = new Dictionary<string, T>();

            foreach (DataColumn c in row.Table.Columns)
            {
                string colName = c.ColumnName;
                object val = row[c];

                T parsedValue = default(T);
                // Falls kein Ergebnis durch Cast, Standardwert lassen
                if (!DBNull.Value.Equals(val))
                {
                    object converted = Convert.ChangeType(val, typeof(T));
                    if (converted != null) parsedValue = (T)converted;
                }

                // Dictionary speichert nun entweder den Wert oder den Standardwert
                ret.Add(colName, parsedValue);
            }
            return ret;
        }

        /// <summary>
        /// Holt den Wert in der angegebenen Spalte als <c>string</c>
        /// </summary>
        /// <param name="row">Die Zeile</param>
        /// <param name="ColumnName">Die Spalte</param>
        public static string fs(this DataRow row, string ColumnName) => row.Get<string>(ColumnName);
        /// <summary>
        /// Holt den Wert in der angegebenen Spalte als <c>decimal</c>
        /// </summary>
        /// <param name="row">Die Zeile</param>
        /// <param name="ColumnName">Die Spalte</param>
        public static decimal fd(this DataRow row, string ColumnName) => row.Get<decimal>(ColumnName);
        /// <summary>
        /// Holt den Wert in der angegebenen Spalte als <c>DateTime</c>
        /// </summary>
        /// <param name="row">Die Zeile</param>
        /// <param name="ColumnName">Die Spalte</param>
        public static DateTime ft(this DataRow row, string ColumnName) => row.Get<DateTime>(ColumnName);

        public static T Get<T>(this DataRow row, string ColumnName)
        {
            if (!ContainsColumns(row, ColumnName))
                throw new ArgumentException("Die Datenzeile enthält keine Spalte mit dem angegebenen Namen " + ColumnName);
            object val = row[ColumnName];
            if (DBNull.Value.Equals(val)) return default(T);
            Type underlying = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return underlying.IsEnum ? (T)Enum.ToObject(underlying, val) : (T)Convert.ChangeType(val, underlying);
        }
        public static T Get<T>(this DataRow row, string ColumnName, T def)
        {
            try
            {
                return Get<T>(row, ColumnName);
            }
            catch
            {
                return def;
            }
        }
        public static T Get<T>(this DataRow row, T def, params string[] ColumnNames)
        {
            foreach (string s in ColumnNames)
            {
                try
                {
                    T v = Get<T>(row, s);
                    if (v is not null) return v;
                }
                catch { }
            }
            return def;
        }
        public static string Get(this DataRow row, string ColumnName = null)
        {
            ColumnName ??= row.Table.Columns[0].ColumnName;
            if (DBNull.Value.Equals(row[ColumnName]) || row[ColumnName] is null) return null;
            return row[ColumnName].ToString();
        }
        public static Func<string, T> GetConv<T>(this DataRow r) => (n) => r.Get<T>(n);
        public static Func<string, T> GetConv<T>(this DataRow r, T def) => (n) => r.Get(n, def);
    }
    #endregion

    [Serializable]
    public class DataSetEx : DataSet
    {
        public static implicit operator DataSetEx(string FilenameOrContents)
        {
            var retv = new DataSetEx();
            if (File.Exists(FilenameOrContents))
                retv.ReadXml(FilenameOrContents);
            else
                retv.ReadXml(new StringReader(FilenameOrContents));
            return retv;
        }
        public static DataSetEx ReadDataSet(string FilenameOrContents) => (DataSetEx)FilenameOrContents;
    }

    public static class DataSetExtension
    {
        public static void FromExcelWorkbook(this DataSet bookData, string fileName)
        {
            string conString;
            conString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + fileName + "; Jet OLEDB:Engine Type=5;Extended Properties=\"Excel 8.0;\"";
            using (var connection = new OleDbConnection(conString))
            {
                connection.Open();
                var sheetNameList = DbConnectionExtension.GetTableNames(connection).Select(x => x.Filter("'".ToCharArray(), false)).ToList();
                foreach (string sheetName in sheetNameList)
                    bookData.Tables.Add(connection.Fill("SELECT * FROM [" + sheetName + "]"));
            }
        }
    }

}
