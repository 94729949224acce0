/*
 * Reads and writes an object's public fields and properties through reflection and turns them into
 * dictionaries. GetDataMembers supplies the combined member list that getData walks, reading each
 * member through the GetValue extension. SetDataMember writes one member and wraps any failure in
 * a BJException naming it. ExtractValues reads only properties and returns culture-formatted
 * strings instead of raw objects.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using NORDEREN.Sys;

namespace NORDEREN.Reflection
{
    public static class Reflection
    {
        /// <summary>
        /// Anything that is not a FieldInfo is read as a PropertyInfo, and the null index list
        /// reads a plain, non-indexed property.
        /// </summary>
        public static object GetValue(this MemberInfo mi, object target)
        {
            if (mi is FieldInfo)
                return (mi as FieldInfo).GetValue(target);
            else
                return (mi as PropertyInfo).GetValue(target, null);
        }

        public static MemberInfo[] GetDataMembers(Type t)
        {
            FieldInfo[] fi = t.GetFields();
            PropertyInfo[] pi = t.GetProperties();
            // Fields fill the front of the array and properties follow from index fi.Length, so a
            // type with 2 fields and 3 properties has its fields at 0–1 and its properties at 2–4.
            MemberInfo[] mi = new MemberInfo[fi.Length + pi.Length];
            Array.Copy(fi, mi, fi.Length);
            Array.Copy(pi, 0, mi, fi.Length, pi.Length);
            return mi;
        }

        public static void SetDataMember(object target, MemberInfo mi, object value)
        {
            // A database null leaves the member unchanged rather than being written.
            if (DBNull.Value.Equals(value))
                return;

            if (!(mi is FieldInfo) && !(mi is PropertyInfo))
                throw new NORDEREN.Sys.BJException("Nur FieldInfo und PropertyInfo können verarbeitet werden!");
            try
            {
                if (mi is FieldInfo)
                {
                    FieldInfo fi = mi as FieldInfo;
                    // Fields get the value converted to their type first (for a nullable field its
                    // underlying type), so an int 5 can go into a long, long? or enum field;
                    // properties receive the value as passed.
                    Type ft = Nullable.GetUnderlyingType(fi.FieldType) ?? fi.FieldType;
                    fi.SetValue(target, ft.IsEnum ? Enum.ToObject(ft, value) : Convert.ChangeType(value, ft));
                }
                else if (mi is PropertyInfo)
                {
                    PropertyInfo pi = mi as PropertyInfo;
                    pi.SetValue(target, value, null);
                }
            }
            catch (Exception ex)
            {
                throw new BJException("Fehler beim Verarbeiten von " + mi.Name, ex);
            }
        }

        public static Dictionary<string, object> getData(object target)
        {
            // A null target yields null, not an empty dictionary.
            if (target == null)
                return null;

            MemberInfo[] mia = GetDataMembers(target.GetType());
            var rtn = new Dictionary<string, object>();

            foreach (MemberInfo item in mia)
                rtn.Add(item.Name, item.GetValue(target));

            return rtn;
        }

        public static Dictionary<string, string> ExtractValues(object dto, CultureInfo ci = null)
        {
            // Without a culture, German formatting applies, so a DateTime prints as day.month.year
            // with dots and 1234.5m prints as 1.234,50 € through the currency format; other types
            // use their own ToString without the culture.
            if (ci == null) 
                ci = new CultureInfo("de-DE");
            var values = new Dictionary<string, string>();

            // Wir holen die Eigenschaften des DTO-Objekts.
            var properties = dto.GetType().GetProperties();

            foreach (var prop in properties)
            {
                // Wir holen den Wert der Eigenschaft aus dem DTO.
                object value = prop.GetValue(dto);
                // A null property gets no key at all, so callers must test with ContainsKey rather
                // than expect an empty string.
                if (value == null) continue; // Wir überspringen null-Werte.

                // Wir unterscheiden nach dem Datentyp und formatieren den Wert entsprechend.
                values[prop.Name] = value switch
                {
                    DateTime dateValue => dateValue.ToString("dd.MM.yyyy", ci),
                    decimal decimalValue => decimalValue.ToString("C", ci),
                    _ => value.ToString() // Für alle anderen Typen verwenden wir ToString().
                };
            }

            // Wir geben die Werte zurück.
            return values;
        }

    }
}
