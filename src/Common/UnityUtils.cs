using System.Collections.Generic;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// Small helpers over the scene graph, also callable as extension methods
    /// (go.RequireComponent&lt;T&gt;(), transform.Reset(), ...).
    /// </summary>
    public static class UnityUtils
    {
        /// <summary>
        /// The component of type T on go, added when missing.
        /// </summary>
        public static T RequireComponent<T>(this GameObject go) where T : Component
        {
            T comp = go.GetComponent<T>();
            if (comp == null)
            {
                comp = go.AddComponent<T>();
            }
            return comp;
        }

        /// <summary>
        /// Sets local position and rotation to zero and local scale to one.
        /// </summary>
        public static void Reset(this Transform t)
        {
            if (t == null)
            {
                return;
            }
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }

        public static void Reset(this GameObject go)
        {
            if (go != null)
            {
                Reset(go.transform);
            }
        }

        /// <summary>
        /// Sets the local scale so that the world (lossy) scale becomes one.
        /// </summary>
        public static void ResetLossyScale(this Transform t)
        {
            if (t == null)
            {
                return;
            }
            Vector3 parentScale = t.parent != null ? t.parent.lossyScale : Vector3.one;
            t.localScale = new Vector3(
                parentScale.x != 0f ? 1f / parentScale.x : 1f,
                parentScale.y != 0f ? 1f / parentScale.y : 1f,
                parentScale.z != 0f ? 1f / parentScale.z : 1f);
        }

        /// <summary>
        /// Puts t and all its descendants on layer; with isTrue false, inactive children (and what
        /// is under them) keep their layer. The parameter keeps the name FurnitureManager passes.
        /// </summary>
        public static void SetLayerRecursively(this Transform t, int layer, bool isTrue = true)
        {
            if (t == null)
            {
                return;
            }
            t.gameObject.layer = layer;
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (isTrue || child.gameObject.activeSelf)
                {
                    SetLayerRecursively(child, layer, isTrue);
                }
            }
        }

        /// <summary>
        /// Sets the sorting order of the renderers on t (and, with recursive, under it), so effects
        /// draw in front of or behind the UI.
        /// </summary>
        public static void SetRenderOrder(this Transform t, int order, bool recursive = true)
        {
            if (t == null)
            {
                return;
            }
            Renderer[] renderers = recursive ? t.GetComponentsInChildren<Renderer>(true) : t.GetComponents<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].sortingOrder = order;
            }
        }

        /// <summary>
        /// The nearest ancestor of t (t included) named name, or null.
        /// </summary>
        public static Transform GetParentTrans(Transform t, string name)
        {
            while (t != null)
            {
                if (t.name == name)
                {
                    return t;
                }
                t = t.parent;
            }
            return null;
        }

        /// <summary>
        /// Finds a scene object by path from a root object, e.g. "SceneRoot/sky/sky".
        /// </summary>
        public static Transform Find(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            GameObject found = GameObject.Find(path);
            if (found != null)
            {
                return found.transform;
            }
            int slash = path.IndexOf('/');
            if (slash < 0)
            {
                return null;
            }
            GameObject rootObj = GameObject.Find(path.Substring(0, slash));
            if (rootObj == null)
            {
                return null;
            }
            return rootObj.transform.Find(path.Substring(slash + 1));
        }

        /// <summary>
        /// The component T on the child at path under t ("" for t itself), or null.
        /// </summary>
        public static T FindChildComponent<T>(this Transform t, string path) where T : Component
        {
            if (t == null)
            {
                return null;
            }
            Transform child = string.IsNullOrEmpty(path) ? t : t.Find(path);
            return child != null ? child.GetComponent<T>() : null;
        }

        /// <summary>
        /// Shows or hides t's object.
        /// </summary>
        public static void SetGameObjectActive(this Transform t, bool active)
        {
            if (t != null && t.gameObject.activeSelf != active)
            {
                t.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Mask of the named layers.
        /// </summary>
        public static LayerMask GetLayerMask(params string[] layerNames)
        {
            return LayerMask.GetMask(layerNames);
        }

        /// <summary>
        /// Splits a bit set into the powers of two it contains, lowest first: 384 gives 128, 256.
        /// </summary>
        public static List<int> DecimalNumDecompse(int value)
        {
            List<int> result = new List<int>();
            for (int bit = 0; bit < 31; bit++)
            {
                int v = 1 << bit;
                if ((value & v) != 0)
                {
                    result.Add(v);
                }
            }
            return result;
        }
    }
}
