/*
 * Adds a schema check to DataColumnCollection that tells whether every given column name exists in
 * a table, so a caller can verify all needed columns with one call before reading them.
 */
using System;
using System.Data;

namespace NORDEREN.DB
{
    #region DataColumnCollectionEx

    /// <summary>
    /// Erweiterungsmethoden für die Klasse <see cref="DataColumnCollection"/>.
    /// </summary>
    public static class DataColumnCollectionEx
    {
        /// <summary>
        /// Prüft die Existenz von Spaltennamen in einer Spaltensammlung.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="ColumnNames"></param>
        /// <returns></returns>
        public static bool Contains(this DataColumnCollection c, params string[] ColumnNames)
        {
            if (ColumnNames != null)
            {
                foreach (var name in ColumnNames)
                {
                    // Null, empty and whitespace names are skipped, so they never make the result
                    // false; a null array or no names at all gives true.
                    if (!String.IsNullOrWhiteSpace(name))
                    {
                        if (!c.Contains(name))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

    }
    #endregion    
}
