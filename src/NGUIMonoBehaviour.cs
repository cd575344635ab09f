using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component lookups for the UI with a per-object cache (many lookups per frame on the same
/// objects); ClearCache drops it when scenes change.
/// </summary>
public class NGUIMonoBehaviour : MonoBehaviour
{
    private static readonly Dictionary<KeyValuePair<int, System.Type>, Component> s_cache = new Dictionary<KeyValuePair<int, System.Type>, Component>();

    /// <summary>
    /// The component T on go (cached), or null.
    /// </summary>
    public static T GetComponent<T>(GameObject go) where T : Component
    {
        if (go == null)
        {
            return null;
        }
        KeyValuePair<int, System.Type> key = new KeyValuePair<int, System.Type>(go.GetInstanceID(), typeof(T));
        Component cached;
        if (s_cache.TryGetValue(key, out cached) && cached != null)
        {
            return (T)cached;
        }
        T comp = go.GetComponent<T>();
        if (comp != null)
        {
            s_cache[key] = comp;
        }
        else
        {
            s_cache.Remove(key);
        }
        return comp;
    }

    /// <summary>
    /// The nearest T on go or its parents, or null.
    /// </summary>
    public static T GetComponentInParent<T>(GameObject go) where T : Component
    {
        if (go == null)
        {
            return null;
        }
        Transform t = go.transform;
        while (t != null)
        {
            T comp = GetComponent<T>(t.gameObject);
            if (comp != null)
            {
                return comp;
            }
            t = t.parent;
        }
        return null;
    }

    public static T GetComponent<T>(Transform t) where T : Component
    {
        return t != null ? GetComponent<T>(t.gameObject) : null;
    }

    public static T GetComponentInParent<T>(Transform t) where T : Component
    {
        return t != null ? GetComponentInParent<T>(t.gameObject) : null;
    }

    public static void ClearCache()
    {
        s_cache.Clear();
    }
}
