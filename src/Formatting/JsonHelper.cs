/*
 * Compares two JSON texts by structure and returns a list of differences, each keyed by a dotted
 * path with [index] segments. CompareJsonStrings parses both texts and walks them from the root.
 * CompareJsonElements dispatches by value kind to the object, array or primitive comparer, and
 * those call back into it for child values, all appending to one shared list. Null, empty strings,
 * near-zero numbers and dates before 1900 count as default values. A change from default to
 * non-default is reported as Set, the reverse as Deleted, and a default value against an absent
 * one as no change. CompareJsonStringsInfo turns the same list into German text lines.
 */
using GARTETO.Types;
using System.Text.Json;

namespace NORDEREN.Formatting
{
    public static class JsonHelper
    {
        /// <summary>
        /// Invalid JSON in either argument makes JsonDocument.Parse throw before any comparison.
        /// The differences hold only strings, so they stay usable after both documents are disposed
        /// at the end of the method.
        /// </summary>
        public static List<Difference> CompareJsonStrings(string json1, string json2)
        {
            // JSON-Strings in JsonDocuments parsen
            using JsonDocument document1 = JsonDocument.Parse(json1);
            using JsonDocument document2 = JsonDocument.Parse(json2);
            // The empty root path makes top-level keys appear bare, such as "name", and root array
            // items appear as "[0]".
            List<Difference> differences = [];

            // Beginne den rekursiven Vergleich an der Root-Ebene
            CompareJsonElements(document1.RootElement, document2.RootElement, "", differences);
            return differences;
        }


        #region helper methods for the JSON comparison

        private static void CompareJsonElements(JsonElement element1, JsonElement element2, string currentPath, List<Difference> differences)
        {
            // Prüfe, ob die Typen der beiden Elemente unterschiedlich sind
            if (element1.ValueKind != element2.ValueKind)
            {
                // When the kinds differ, default-ness is checked first. "" against 5 gives Set
                // with "5", 7 against null gives Deleted with "7", and "x" against 5 gives
                // TypeMismatch with "String" and "Number". JsonValueKind has separate True and
                // False kinds, so true against false also lands here, as TypeMismatch with "True"
                // and "False".
                if (IsNullOrDefaultValue(element1) && !IsNullOrDefaultValue(element2))
                    differences.Add(new(currentPath, null, GetJsonValueAsString(element2), DiffOp.Set));
                else if (!IsNullOrDefaultValue(element1) && IsNullOrDefaultValue(element2))
                    differences.Add(new(currentPath, GetJsonValueAsString(element1), null, DiffOp.Deleted));
                else
                    differences.Add(new(currentPath, element1.ValueKind.ToString(), element2.ValueKind.ToString(), DiffOp.TypeMismatch));

                return; // Keine weiteren Vergleiche nötig, da die Typen unterschiedlich sind
            }

            // Vergleich der einzelnen Typen
            switch (element1.ValueKind)
            {
                case JsonValueKind.Object:
                    CompareJsonObjects(element1, element2, currentPath, differences);
                    break;

                case JsonValueKind.Array:
                    CompareJsonArrays(element1, element2, currentPath, differences);
                    break;

                // This branch receives same-kind String, Number and Null pairs; true/true and
                // false/false also arrive here and compare equal.
                default:
                    CompareJsonPrimitives(element1, element2, currentPath, differences);
                    break;
            }
        }

        private static void CompareJsonPrimitives(JsonElement element1, JsonElement element2, string currentPath, List<Difference> differences)
        {
            // With equal kinds, 0 against 5 gives Set and 5 against 0 gives Deleted. Two
            // non-default values that differ, such as 3 and 4, are reported with DiffOp.None. Two
            // default values that still differ, like 0 and 0.00005, also fail IsJsonValueEqual and
            // are reported with DiffOp.None.
            if (IsNullOrDefaultValue(element1) && !IsNullOrDefaultValue(element2))
                differences.Add(new(currentPath, null, GetJsonValueAsString(element2), DiffOp.Set));
            else if (!IsNullOrDefaultValue(element1) && IsNullOrDefaultValue(element2))
                differences.Add(new(currentPath, GetJsonValueAsString(element1), null, DiffOp.Deleted));
            else if (!IsJsonValueEqual(element1, element2))
                differences.Add(new(currentPath, GetJsonValueAsString(element1), GetJsonValueAsString(element2), DiffOp.None));
        }

        private static void CompareJsonArrays(JsonElement element1, JsonElement element2, string currentPath, List<Difference> differences)
        {
            if (element2.ValueKind == JsonValueKind.Null)
                differences.Add(new(currentPath, GetJsonValueAsString(element1), null, DiffOp.Deleted));
            else
            {
                // Both arrays are materialised so they can be indexed. Elements are matched by
                // position only, so an item inserted at the front shows up as a change at every
                // later index.
                var array1 = element1.EnumerateArray().ToList();
                var array2 = element2.EnumerateArray().ToList();

                // Vergleiche die Arrays bis zur Länge des längeren Arrays
                int maxLength = Math.Max(array1.Count, array2.Count);

                for (int i = 0; i < maxLength; i++)
                {
                    string arrayPath = $"{currentPath}[{i}]";

                    // Surplus trailing elements are reported only when non-default: comparing [1]
                    // with [1, 0, 9] adds only "[2]" as Set with "9".
                    if (i >= array1.Count)
                    {
                        if (!IsNullOrDefaultValue(array2[i]))
                            differences.Add(new(arrayPath, null, GetJsonValueAsString(array2[i]), DiffOp.Set));
                    }
                    else if (i >= array2.Count)
                    {
                        if (!IsNullOrDefaultValue(array1[i]))
                            differences.Add(new(arrayPath, GetJsonValueAsString(array1[i]), null, DiffOp.Deleted));
                    }
                    else
                        CompareJsonElements(array1[i], array2[i], arrayPath, differences);
                }
            }
        }

        private static void CompareJsonObjects(JsonElement element1, JsonElement element2, string currentPath, List<Difference> differences)
        {
            // Falls das zweite Element null ist, melde das erste als gelöscht
            if (element2.ValueKind == JsonValueKind.Null)
                differences.Add(new(currentPath, GetJsonValueAsString(element1), null, DiffOp.Deleted));
            else
            {
                // ToDictionary throws ArgumentException if an object repeats a property name.
                var properties1 = element1.EnumerateObject().ToDictionary(p => p.Name, p => p.Value);
                var properties2 = element2.EnumerateObject().ToDictionary(p => p.Name, p => p.Value);

                var allKeys = new HashSet<string>(properties1.Keys);
                allKeys.UnionWith(properties2.Keys);

                // Keys are visited in HashSet order, which is not guaranteed to follow document
                // order, so reported differences may not follow the property order.
                foreach (var key in allKeys)
                {
                    var newPath = string.IsNullOrEmpty(currentPath) ? key : $"{currentPath}.{key}";

                    // A missing key leaves the variable as default(JsonElement), whose ValueKind
                    // is Undefined; the ContainsKey checks below decide which side is real.
                    properties1.TryGetValue(key, out var prop1);
                    properties2.TryGetValue(key, out var prop2);

                    // Vergleich nur, wenn beide Eigenschaften vorhanden sind
                    if (!properties1.ContainsKey(key))
                    {
                        // A key present on only one side is reported only if its value is
                        // non-default, so {"a":0} against {} gives no difference.
                        if (!IsNullOrDefaultValue(prop2))
                            differences.Add(new(newPath, null, GetJsonValueAsString(prop2), DiffOp.Set));
                    }
                    else if (!properties2.ContainsKey(key))
                    {
                        if (!IsNullOrDefaultValue(prop1))
                            differences.Add(new(newPath, GetJsonValueAsString(prop1), null, DiffOp.Deleted));
                    }
                    else
                    {
                        CompareJsonElements(prop1, prop2, newPath, differences); // Rekursiver Aufruf
                    }
                }
            }
        }

        // Hilfsfunktion zur Prüfung der Gleichheit von Werten
        internal static bool IsJsonValueEqual(JsonElement element1, JsonElement element2)
        {
            // Numbers compare as decimals, so 1 and 1.0 are equal; strings compare by exact
            // content.
            if (element1.ValueKind != element2.ValueKind)
                return false; // Unterschiedliche Typen sind nicht gleich

            // Hier sind verschiedene JSON-Elementtypen zu prüfen
            return element1.ValueKind switch
            {
                JsonValueKind.String => element1.GetString() == element2.GetString(),
                JsonValueKind.Number => element1.GetDecimal() == element2.GetDecimal(),
                JsonValueKind.True or JsonValueKind.False => element1.GetBoolean() == element2.GetBoolean(),
                JsonValueKind.Null => true, // null ist immer gleich null
                _ => element1.GetRawText() == element2.GetRawText() // Default: Stringvergleich
            };
        }

        internal static bool IsNullOrDefaultValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Null:
                    return true; // JSON-null prüfen
                case JsonValueKind.String:
                    string text = element.GetString();
                    return string.IsNullOrEmpty(text) || IsNullOrDefaultString(text); // Prüfung auf leeren oder sehr alten String
                case JsonValueKind.Number:
                    decimal number = element.GetDecimal();
                    // Any number with magnitude below 0.0001 counts as zero: 0.00005 is default,
                    // but 0.0001 is not.
                    return Math.Abs(number) < 0.0001m; // Prüfung auf Null bei numerischen Typen
                default:
                    return false; // Ansonsten ist es kein Standardwert
            }
        }

        internal static bool IsNullOrDefaultString(string dateStr)
        {
            // Strings that do not parse as dates never count as default here, so "abc" is not
            // default while "1899-12-30" is. Parsing follows the current culture.
            if (DateTime.TryParse(dateStr, out var parsedDate))
            {
                var yearsLowerLimit = new DateTime(1900, 1, 1); // catches the placeholder 30.12.1899 and older dates
                return parsedDate < yearsLowerLimit; // Prüfung auf extrem alte Daten
            }

            return false;
        }

        /// <summary>
        /// Booleans become "True" or "False". Numbers go through decimal formatting in the current
        /// culture, so 1.50 keeps its trailing zero.
        /// </summary>
        internal static string GetJsonValueAsString(JsonElement element)
        {
            return element.ValueKind switch
            {
                JsonValueKind.String => element.GetString(),
                JsonValueKind.Number => element.GetDecimal().ToString(),
                JsonValueKind.True or JsonValueKind.False => element.GetBoolean().ToString(),
                JsonValueKind.Null => "null",
                _ => element.GetRawText() // Default: Gibt das Rohformat als String zurück
            };
        }

        #endregion

        /// <summary>
        /// CompareJsonStrings runs as soon as this method is called, so parse errors surface at
        /// once; only the text formatting in Describe waits until the result is enumerated.
        /// </summary>
        public static IEnumerable<string> CompareJsonStringsInfo(string json1, string json2) =>
            CompareJsonStrings(json1, json2).Select(diff => Describe(diff));

        /// <summary>
        /// Set lines show only the new value and Deleted lines show neither value. Every other op,
        /// including None, shows both values joined by !=.
        /// </summary>
        static string Describe(Difference diff) =>
            diff.DiffOp switch
            {
                DiffOp.Set => $"{diff.FieldName} gesetzt auf {diff.Value2}",
                DiffOp.Deleted => $"{diff.FieldName} gelöscht",
                DiffOp.TypeMismatch => $"{diff.FieldName}: Unterschiedliche Typen ({diff.Value1} != {diff.Value2})",
                _ => $"{diff.FieldName}: {diff.Value1} != {diff.Value2}"
            };

    }
}
