/*
 * Extract returns a key's value and removes it; a missing key throws.
 */
namespace NORDEREN.Collections;

public static class DictionaryEx
{
    public static TValue? Extract<TKey, TValue>(this Dictionary<TKey, TValue> d, TKey Key) where TKey : notnull
    {
        var cur = d[Key];
        d.Remove(Key);
        return cur;
    }
}
