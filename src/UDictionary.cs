using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// Dictionary that Unity can serialize: keys and values are kept in two parallel lists in insertion
/// order, so Keys[i] pairs with Values[i]. Json.NET reads and writes it as a JSON object through
/// IDictionary. Lookups are linear, which suits the small tables it holds.
/// </summary>
[Serializable]
public class UDictionary<TKey, TValue> : IDictionary<TKey, TValue>
{
    [SerializeField] private List<TKey> keys = new List<TKey>();
    [SerializeField] private List<TValue> values = new List<TValue>();

    /// <summary>
    /// Keys in insertion order; Remove closes the gap and keeps the order of the rest.
    /// </summary>
    public ReadOnlyCollection<TKey> Keys => keys.AsReadOnly();

    public ReadOnlyCollection<TValue> Values => values.AsReadOnly();

    ICollection<TKey> IDictionary<TKey, TValue>.Keys => Keys;

    ICollection<TValue> IDictionary<TKey, TValue>.Values => Values;

    public int Count => keys.Count;

    public bool IsReadOnly => false;

    /// <summary>
    /// Reading a missing key throws KeyNotFoundException; writing one adds it at the end.
    /// </summary>
    public TValue this[TKey key]
    {
        get
        {
            int index = IndexOfKey(key);
            if (index < 0)
                throw new KeyNotFoundException($"The key '{key}' was not present in the dictionary.");
            return values[index];
        }
        set
        {
            int index = IndexOfKey(key);
            if (index < 0)
            {
                keys.Add(key);
                values.Add(value);
            }
            else
            {
                values[index] = value;
            }
        }
    }

    /// <summary>
    /// Like Dictionary.Add, a key that is already present throws ArgumentException.
    /// </summary>
    public void Add(TKey key, TValue value)
    {
        if (IndexOfKey(key) >= 0)
            throw new ArgumentException($"An item with the same key has already been added. Key: {key}");
        keys.Add(key);
        values.Add(value);
    }

    public void Add(KeyValuePair<TKey, TValue> item)
    {
        Add(item.Key, item.Value);
    }

    public bool ContainsKey(TKey key)
    {
        return IndexOfKey(key) >= 0;
    }

    public bool Contains(KeyValuePair<TKey, TValue> item)
    {
        int index = IndexOfKey(item.Key);
        return index >= 0 && EqualityComparer<TValue>.Default.Equals(values[index], item.Value);
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        int index = IndexOfKey(key);
        if (index < 0)
        {
            value = default;
            return false;
        }
        value = values[index];
        return true;
    }

    /// <summary>
    /// Returns false when the key is missing.
    /// </summary>
    public bool Remove(TKey key)
    {
        int index = IndexOfKey(key);
        if (index < 0)
            return false;
        keys.RemoveAt(index);
        values.RemoveAt(index);
        return true;
    }

    public bool Remove(KeyValuePair<TKey, TValue> item)
    {
        return Contains(item) && Remove(item.Key);
    }

    public void Clear()
    {
        keys.Clear();
        values.Clear();
    }

    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
    {
        if (array == null)
            throw new ArgumentNullException(nameof(array));
        if (arrayIndex < 0 || arrayIndex + keys.Count > array.Length)
            throw new ArgumentOutOfRangeException(nameof(arrayIndex));
        for (int i = 0; i < keys.Count; i++)
        {
            array[arrayIndex + i] = new KeyValuePair<TKey, TValue>(keys[i], values[i]);
        }
    }

    /// <summary>
    /// Pairs in insertion order.
    /// </summary>
    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        for (int i = 0; i < keys.Count; i++)
        {
            yield return new KeyValuePair<TKey, TValue>(keys[i], values[i]);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Null keys are rejected as in Dictionary.
    /// </summary>
    private int IndexOfKey(TKey key)
    {
        if (key == null)
            throw new ArgumentNullException(nameof(key));
        return keys.IndexOf(key);
    }
}
