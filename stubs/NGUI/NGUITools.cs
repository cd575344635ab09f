// Stand-in for NGUI's NGUITools: helpers on the scene graph (children, components, activity,
// layers), plus the lookups this copy of NGUI added (FindChild, FindChildComponent, GetComponent).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>A new empty child of the parent, with the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent) { return AddChild(parent, true); }

	public static GameObject AddChild(GameObject parent, bool undo)
	{
		GameObject go = new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>A copy of the prefab made a child of the parent at local zero, unit scale, parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static GameObject AddChild(Transform parent, GameObject prefab)
	{
		return AddChild(parent != null ? parent.gameObject : null, prefab);
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		return comp;
	}

	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = CalculateNextDepth(go);
		T widget = AddChild<T>(go);
		widget.width = 100;
		widget.height = 100;
		widget.depth = depth;
		return widget;
	}

	public static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		for (int i = 0, imax = widgets.Length; i < imax; ++i) depth = Mathf.Max(depth, widgets[i].depth);
		return depth + 1;
	}

	public static void SetActive(GameObject go, bool state) { SetActive(go, state, true); }

	/// <summary>
	/// The compatibilityMode argument is ignored in this stub, unlike NGUI, which passes it on when
	/// it activates the object and its children.
	/// </summary>
	public static void SetActive(GameObject go, bool state, bool compatibilityMode)
	{
		if (go == null) return;
		if (state)
		{
			go.SetActive(true);
		}
		else
		{
			go.SetActive(false);
		}
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0, imax = t.childCount; i < imax; ++i) SetActive(t.GetChild(i).gameObject, state);
	}

	public static void SetActiveSelf(GameObject go, bool state) { go.SetActive(state); }

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }

	/// <summary>Sets the layer of the object and of all its children.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		if (go == null) return;
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0, imax = t.childCount; i < imax; ++i) SetLayer(t.GetChild(i).gameObject, layer);
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		return FindInParents<T>(go.transform);
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		while (trans != null)
		{
			T comp = trans.GetComponent<T>();
			if (comp != null) return comp;
			trans = trans.parent;
		}
		return null;
	}

	/// <summary>The descendant at the path ("a/b/c") under the transform, or null.</summary>
	public static Transform FindChild(Transform trans, string path)
	{
		if (trans == null) return null;
		if (string.IsNullOrEmpty(path)) return trans;
		return trans.Find(path);
	}

	public static Transform FindChild(GameObject go, string path)
	{
		return go != null ? FindChild(go.transform, path) : null;
	}

	/// <summary>The component T of the descendant at the path, or null if either is missing.</summary>
	public static T FindChildComponent<T>(Transform trans, string path) where T : Component
	{
		Transform child = FindChild(trans, path);
		return child != null ? child.GetComponent<T>() : null;
	}

	public static T FindChildComponent<T>(GameObject go, string path) where T : Component
	{
		return go != null ? FindChildComponent<T>(go.transform, path) : null;
	}

	public static T GetComponent<T>(GameObject go) where T : Component
	{
		return go != null ? go.GetComponent<T>() : null;
	}

	public static T GetComponent<T>(Component comp) where T : Component
	{
		return comp != null ? comp.GetComponent<T>() : null;
	}

	public static T GetComponent<T>(Transform trans, string path) where T : Component
	{
		return FindChildComponent<T>(trans, path);
	}

	public static T GetComponent<T>(GameObject go, string path) where T : Component
	{
		return FindChildComponent<T>(go, path);
	}

	/// <summary>
	/// This stub always uses Object.Destroy, even outside play mode. NGUI instead destroys at once
	/// when the application is not playing.
	/// </summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is Transform)
		{
			Transform t = (Transform)obj;
			GameObject go = t.gameObject;
			t.parent = null;
			Object.Destroy(go);
		}
		else if (obj is GameObject)
		{
			GameObject go = (GameObject)obj;
			go.transform.parent = null;
			Object.Destroy(go);
		}
		else Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj != null) Object.DestroyImmediate(obj);
	}

	public static void DestroyChildren(Transform t)
	{
		while (t.childCount > 0)
		{
			Transform child = t.GetChild(0);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}

	public static void MarkParentAsChanged(GameObject go)
	{
		UIRect[] rects = go.GetComponentsInChildren<UIRect>();
		for (int i = 0, imax = rects.Length; i < imax; ++i) rects[i].ParentHasChanged();
	}

	public static void SetDirty(Object obj) { }

	public static string GetHierarchy(GameObject obj)
	{
		if (obj == null) return "";
		string path = obj.name;
		while (obj.transform.parent != null)
		{
			obj = obj.transform.parent.gameObject;
			path = obj.name + "\\" + path;
		}
		return path;
	}

	/// <summary>Makes the object pixel-perfect: rounds its position and makes its widgets pixel-perfect.</summary>
	public static void MakePixelPerfect(Transform t)
	{
		// This stub only calls MakePixelPerfect on widgets and never rounds the transform. NGUI
		// also rounds the local position and scale of objects that have no UIAnchor or UIRoot.
		UIWidget w = t.GetComponent<UIWidget>();
		if (w != null) w.MakePixelPerfect();
		for (int i = 0, imax = t.childCount; i < imax; ++i) MakePixelPerfect(t.GetChild(i));
	}

	public static void BringForward(GameObject go)
	{
		int val = CalculateNextDepth(go);
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
		for (int i = 0; i < widgets.Length; ++i) widgets[i].depth += val;
	}

	public static string StripSymbols(string text) { return NGUIText.StripSymbols(text); }

	public static Color ApplyPMA(Color c)
	{
		if (c.a != 1f)
		{
			c.r *= c.a;
			c.g *= c.a;
			c.b *= c.a;
		}
		return c;
	}
}
