// Stand-in for NGUI's UIEventListener: the one listener of an object, whose handlers the
// NGUI messages (OnClick, OnPress, OnDrag, ...) sent to that object call.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void FloatDelegate(GameObject go, float delta);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public delegate void ObjectDelegate(GameObject go, GameObject obj);

	public object parameter;

	public VoidDelegate onSubmit;
	public VoidDelegate onClick;
	public VoidDelegate onDoubleClick;
	public BoolDelegate onHover;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;
	public FloatDelegate onScroll;
	public VoidDelegate onDragStart;
	public VectorDelegate onDrag;
	public VoidDelegate onDragOver;
	public VoidDelegate onDragOut;
	public VoidDelegate onDragEnd;
	public ObjectDelegate onDrop;
	public BoolDelegate onTooltip;

	/// <summary>A disabled collider on the object stops its events, as in NGUI; no collider lets them through.</summary>
	bool isColliderEnabled
	{
		get
		{
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
	}

	void OnSubmit() { if (isColliderEnabled && onSubmit != null) onSubmit(gameObject); }
	void OnClick() { if (isColliderEnabled && onClick != null) onClick(gameObject); }
	void OnDoubleClick() { if (isColliderEnabled && onDoubleClick != null) onDoubleClick(gameObject); }
	void OnHover(bool isOver) { if (isColliderEnabled && onHover != null) onHover(gameObject, isOver); }
	void OnPress(bool isPressed) { if (isColliderEnabled && onPress != null) onPress(gameObject, isPressed); }
	void OnSelect(bool selected) { if (isColliderEnabled && onSelect != null) onSelect(gameObject, selected); }
	void OnScroll(float delta) { if (isColliderEnabled && onScroll != null) onScroll(gameObject, delta); }
	void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	void OnDragOver() { if (isColliderEnabled && onDragOver != null) onDragOver(gameObject); }
	void OnDragOut() { if (isColliderEnabled && onDragOut != null) onDragOut(gameObject); }
	void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }
	void OnDrop(GameObject go) { if (isColliderEnabled && onDrop != null) onDrop(gameObject, go); }
	void OnTooltip(bool show) { if (isColliderEnabled && onTooltip != null) onTooltip(gameObject, show); }

	/// <summary>Drops every handler (this copy's addition to NGUI).</summary>
	public void ClearAll()
	{
		onSubmit = null; onClick = null; onDoubleClick = null; onHover = null; onPress = null;
		onSelect = null; onScroll = null; onDragStart = null; onDrag = null; onDragOver = null;
		onDragOut = null; onDragEnd = null; onDrop = null; onTooltip = null;
	}

	/// <summary>The listener of the object, added if it has none.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
