/*
 * Extension methods for non-generic dictionaries. They set a key in three ways: always replace,
 * replace unless the new value is null, or fill only a missing or null entry. They also read a
 * typed value with a fallback, and export the dictionary as a text file, a joined string, a
 * NameValueCollection or a two-column DataTable. Invert swaps keys and values of a generic
 * dictionary.
 */
using System.Collections;
using System.Data;

namespace NORDEREN.Collections;

public static class IDictionaryEx
{
    /// <summary>
    /// A single static lock, so every Overwrite call on any dictionary waits for every other one;
    /// no other method here takes it.
    /// </summary>
    private static readonly object lck = new();
    public static void Overwrite(this IDictionary d, object key, object value)
    {
        lock (lck)
        {
            if (d == null) throw new ArgumentNullException(nameof(d), "Das Dictionary ist null!");
            if (d.Contains(key))
                d.Remove(key);
            d.Add(key, value);
        }
    }

    public static void Noverwrite(this IDictionary d, object key, object value)
    {
        ArgumentNullException.ThrowIfNull(d);
        // An existing key is kept when the new value is null; a missing key is added even with a
        // null value.
        if (d.Contains(key))
            if (value == null) return;
            else d.Remove(key);
        d.Add(key, value);
    }

    public static void Coalesce(this IDictionary d, object key, object value)
    {
        ArgumentNullException.ThrowIfNull(d);
        // Writes only when the key is absent or maps to null: after setting 'a' to 1,
        // Coalesce('a', 2) leaves 1.
        if (d.Contains(key) && d[key] != null) return;
        d[key] = value;
    }

    public static void save(this IDictionary data, string Filename)
    {
        using (var sw = new StreamWriter(Filename))
            foreach (System.Collections.DictionaryEntry kvp in data)
                if (kvp.Value is DataTable t)
                {
                    // A DataTable value is written as one line of column names, then one line per
                    // row, each item followed by a space; the entry's key is not written for
                    // tables.
                    var line = "";
                    foreach (DataColumn col in t.Columns)
                        line += col.ColumnName + " ";
                    sw.WriteLine(line);
                    foreach (DataRow r in t.Rows)
                    {
                        line = "";
                        foreach (DataColumn col in t.Columns)
                            line += r[col] + " ";
                        sw.WriteLine(line);
                    }
                }
                else
                    sw.WriteLine($"{kvp.Key}: {kvp.Value}");
    }

    public static string Concatenate(this IDictionary Data, string Separator = "&", string KVSeparator = "=")
    {
        var sb = new System.Text.StringBuilder();
        foreach (var key in Data.Keys)
            sb.AppendFormat("{0}{1}{2}{3}", key, KVSeparator, Data[key], Separator);
        var s = sb.ToString();
        // Every pair ends with a separator, and the last one is cut off here: {a=1, b=2} becomes
        // 'a=1&b=2&' and then 'a=1&b=2'. An empty dictionary gives an empty string.
        if (s.Length > 0)
            s = s.Substring(0, s.Length - Separator.Length);
        return s;
    }

    public static System.Collections.Specialized.NameValueCollection ToNameValueCollection(this IDictionary dic)
    {
        var result = new System.Collections.Specialized.NameValueCollection();
        foreach (var key in dic.Keys)
            result.Add(key.ToString(), dic[key].ToString());
        return result;
    }

    public static Dictionary<U, T> Invert<T, U>(this IDictionary<T, U> dic, bool gracefully = false)
    {
        // Without gracefully, a repeated value makes Dictionary.Add throw; with it, the first key
        // seen for a value wins, so {a→1, b→1} becomes {1→a}.
        var result = new Dictionary<U, T>();
        foreach (var kvp in dic)
            if (gracefully && result.ContainsKey(kvp.Value))
                continue;
            else
                result.Add(kvp.Value, kvp.Key);
        return result;
    }

    public static T? Get<T>(this IDictionary d, object Key, T? Standard = default)
    {
        if (d.Contains(Key))
            return (T?)Convert.ChangeType(d[Key], typeof(T));
        return Standard;
    }

    public static DataTable AsTable(this IDictionary d, string Label1 = "Spalte 1", string Label2 = "Spalte 2")
    {
        var tbl = new DataTable();
        if (d.Count > 0)
            foreach (var key in d.Keys)
            {
                // Column types come from the first key and value only; with no primary key, each
                // LoadDataRow appends a row.
                if (tbl.Columns.Count < 1)
                {
                    tbl.Columns.Add(Label1, key.GetType());
                    tbl.Columns.Add(Label2, d[key].GetType());
                }

                tbl.LoadDataRow([key, d[key]], LoadOption.OverwriteChanges);
            }

        return tbl;
    }
}
