using System;
using System.Collections.Generic;

/// <summary>
/// A table of values by key, as data read from scripts or the server arrives (skill slots,
/// bonus rows): integer keys make its array part, other keys its fields. Values are read back
/// converted to the type asked for.
/// </summary>
public class DataTable
{
    private readonly Dictionary<object, object> m_values = new Dictionary<object, object>();

    /// <summary>Integer keys of any integer type are the same key.</summary>
    private static object Norm(object key)
    {
        if (key is byte || key is sbyte || key is short || key is ushort || key is int || key is uint || key is long)
        {
            return Convert.ToInt64(key);
        }
        if (key is ulong)
        {
            return (long)(ulong)key;
        }
        return key;
    }

    public void Set(object key, object value)
    {
        if (key == null) return;
        if (value == null) m_values.Remove(Norm(key));
        else m_values[Norm(key)] = value;
    }

    /// <summary>Appends a value after the array part's last index.</summary>
    public void Add(object value)
    {
        Set((long)GetArrayCount(), value);
    }

    public bool Contains(object key)
    {
        return key != null && m_values.ContainsKey(Norm(key));
    }

    /// <summary>How many values have integer keys.</summary>
    public int GetArrayCount()
    {
        int count = 0;
        foreach (object k in m_values.Keys)
        {
            if (k is long) count++;
        }
        return count;
    }

    public T Get<T>(object key)
    {
        T value = default(T);
        TryGet(key, ref value);
        return value;
    }

    /// <summary>Reads a value as T when the key is there and the value converts; value is left as it was otherwise.</summary>
    public bool TryGet<T>(object key, ref T value)
    {
        object raw;
        if (key == null || !m_values.TryGetValue(Norm(key), out raw))
        {
            return false;
        }
        if (raw is T)
        {
            value = (T)raw;
            return true;
        }
        try
        {
            value = (T)Convert.ChangeType(raw, typeof(T));
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
