/*
 * Runs SQL on any ADO.NET connection and returns the rows as a DataTable; parameters come as one
 * flat list of name, value, name, value ...
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace NORDEREN.DB
{
    public static class DbConnectionExtension
    {
        /// <summary>
        /// Führt die Abfrage auf der (geöffneten) Verbindung aus und liefert das Ergebnis als DataTable.
        /// </summary>
        /// <param name="parameters">Abwechselnd Name und Wert</param>
        public static DataTable Fill(this IDbConnection connection, string sql, params object[] parameters)
        {
            using var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            for (var i = 0; parameters != null && i + 1 < parameters.Length; i += 2)
            {
                var p = cmd.CreateParameter();
                p.ParameterName = parameters[i].ToString();
                p.Value = parameters[i + 1] ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            using var reader = cmd.ExecuteReader();
            var dt = new DataTable();
            dt.Load(reader);
            return dt;
        }

        /// <summary>
        /// Die Tabellennamen der Verbindung aus ihrer Schema-Sammlung "Tables".
        /// </summary>
        public static IEnumerable<string> GetTableNames(DbConnection connection)
        {
            return connection.GetSchema("Tables").Rows.Cast<DataRow>().Select(r => r["TABLE_NAME"].ToString());
        }
    }
}
