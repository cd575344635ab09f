using UnityEngine;

/// <summary>
/// FindChild on any component (the files call it on components cast from a Transform); visible
/// without importing a namespace.
/// </summary>
public static class ComponentExtensions
{
    /// <summary>
    /// The child at path under the component's object, or null.
    /// </summary>
    public static Transform FindChild(this Component c, string path)
    {
        return c != null ? c.transform.Find(path) : null;
    }
}
