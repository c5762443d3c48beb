using System.Collections.Generic;

/// <summary>
/// A dictionary whose Get gives the default value for a missing key, and whose Values is an array.
/// </summary>
public class XDictionary<K, V>
{
    readonly Dictionary<K, V> m_dict = new Dictionary<K, V>();

    public void Add(K key, V value)
    {
        m_dict[key] = value;
    }

    public V Get(K key)
    {
        V value;
        return m_dict.TryGetValue(key, out value) ? value : default(V);
    }

    public bool Remove(K key)
    {
        return m_dict.Remove(key);
    }

    public bool ContainsKey(K key)
    {
        return m_dict.ContainsKey(key);
    }

    public V[] Values
    {
        get
        {
            var values = new V[m_dict.Count];
            m_dict.Values.CopyTo(values, 0);
            return values;
        }
    }
}
