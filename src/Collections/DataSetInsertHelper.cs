/*
 * Writes one value into a DataSet along a dotted path, always in the first row of each table. The
 * first part names a table, each middle part follows the relation '<table>_<part>' to its child
 * table, and the last part names the column. Empty tables on the way get a first row created.
 */
using System;
using System.Data;

namespace NORDEREN.Collections
{
    public class DataSetInsertHelper : DataHelper
    {
        public static void AddValue(DataSet? ds, string[]? Ziel, string? Wert)
        {
            if (Wert != null && ds != null && Ziel != null)
            {
                var curtab = ds.Tables[Ziel[0]]!;
                var remember = -3333;
                var curid = "";
                for (var i = 1; i < Ziel.Length - 1; i++)
                {
                    // An empty table gets a row with 0 in its first column and, if it has more
                    // columns, remember in its last column.
                    if (curtab.Rows.Count < 1)
                    {
                        var newrow = curtab.NewRow();
                        newrow[0] = 0;
                        if (curtab.Columns.Count > 1)
                            newrow[curtab.Columns.Count - 1] = remember;
                        curtab.Rows.Add(newrow);
                    }

                    curid = curtab.TableName + "_Id";
                    // For example, 'Kunde.Adresse.Ort' reads Kunde_Id from row 0 of Kunde, then
                    // moves to table Adresse through relation 'Kunde_Adresse'.
                    remember = Convert.ToInt32(curtab.Rows[0][curid]);
                    curtab = ds.Relations[curtab.TableName + "_" + Ziel[i]].ChildTable;
                }

                try
                {
                    var tbl = curtab;
                    var col = tbl.Columns[Ziel[Ziel.Length - 1]];
                    if (tbl.Rows.Count == 0)
                    {
                        var r = tbl.NewRow();
                        // remember is non-negative only after a relation step, so a top-level
                        // table gets no parent Id.
                        if (remember >= 0)
                            r[curid] = remember;
                        r[col] = Convert.ChangeType(Wert, col.DataType);
                        tbl.Rows.Add(r);
                    }
                    else
                    {
                        tbl.Rows[0][Ziel[Ziel.Length - 1]] = Convert.ChangeType(Wert, col.DataType);
                    }
                }
                catch (Exception)
                {
                    var s = "";
                    foreach (var a in Ziel)
                        s = s + a + ".";
                    s = "Konnte '" + Wert + "' nicht einfügen bei " + s;
                    throw;
                }
            }
        }

        public static void AddValue(DataSet? ds, string Ziel, string Wert)
        {
            var s = Ziel.Split('.');
            AddValue(ds, s, Wert);
        }
    }
}
