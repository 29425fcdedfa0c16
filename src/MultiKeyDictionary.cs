using System.Collections.Generic;

/// <summary>
/// A dictionary keyed by two keys, read and written as d[k1][k2]. The inner dictionary for k1 is
/// made on first access, so d[k1][k2] = v needs no setup; reading a k2 never written throws as a
/// Dictionary does.
/// </summary>
public class MultiKeyDictionary<K1, K2, V>
{
    private readonly Dictionary<K1, Dictionary<K2, V>> Entries = new Dictionary<K1, Dictionary<K2, V>>();

    public Dictionary<K2, V> this[K1 key]
    {
        get
        {
            Dictionary<K2, V> inner;
            if (!Entries.TryGetValue(key, out inner))
            {
                inner = new Dictionary<K2, V>();
                Entries.Add(key, inner);
            }
            return inner;
        }
    }

    /// <summary>
    /// Drops every entry under the first key.
    /// </summary>
    public bool Remove(K1 key)
    {
        return Entries.Remove(key);
    }
}
