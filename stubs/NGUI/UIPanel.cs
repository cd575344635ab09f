// Stand-in for NGUI's UIPanel: the container of widgets with a depth, an alpha and an optional
// clip region (which scroll views move). Nothing is drawn here.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public enum RenderQueue { Automatic, StartAt, Explicit }

	public delegate void OnGeometryUpdated();
	public delegate void OnClippingMoved(UIPanel panel);

	public static List<UIPanel> list = new List<UIPanel>();

	public OnGeometryUpdated onGeometryUpdated;
	public OnClippingMoved onClipMove;
	public bool showInPanelTool = true;
	public bool generateNormals = false;
	public bool widgetsAreStatic = false;
	public bool cullWhileDragging = true;
	public bool alwaysOnScreen = false;
	public bool anchorOffset = false;
	public bool softBorderPadding = true;
	public RenderQueue renderQueue = RenderQueue.Automatic;
	public int startingRenderQueue = 3000;
	[System.NonSerialized] public List<UIDrawCall> drawCalls = new List<UIDrawCall>();

	[SerializeField] float mAlpha = 1f;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	[SerializeField] int mDepth = 0;
	[SerializeField] int mSortingOrder = 0;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	bool mRebuild = false;

	public static int CompareFunc(UIPanel a, UIPanel b)
	{
		if (a != b && a != null && b != null)
		{
			if (a.mDepth < b.mDepth) return -1;
			if (a.mDepth > b.mDepth) return 1;
			return a.GetInstanceID() < b.GetInstanceID() ? -1 : 1;
		}
		return 0;
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				list.Sort(CompareFunc);
			}
		}
	}

	public int sortingOrder
	{
		get { return mSortingOrder; }
		set { mSortingOrder = value; }
	}

	public override float alpha
	{
		get { return mAlpha; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mAlpha != val)
			{
				mAlpha = val;
				SetDirty();
			}
		}
	}

	public override float CalculateFinalAlpha(int frameID)
	{
		// The frame ID is ignored in this stub, so the alpha is recomputed through every parent on
		// each call, whereas NGUI computes it at most once per frame.
		UIRect pt = parent;
		finalAlpha = pt != null ? pt.CalculateFinalAlpha(frameID) * mAlpha : mAlpha;
		return finalAlpha;
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { if (mClipping != value) { mClipping = value; SetDirty(); } }
	}

	public bool hasClipping { get { return mClipping == UIDrawCall.Clipping.SoftClip || mClipping == UIDrawCall.Clipping.TextureMask; } }

	/// <summary>
	/// In this stub only this panel's own clipping counts; in NGUI this is also true when a parent
	/// panel clips.
	/// </summary>
	public bool hasCumulativeClipping { get { return hasClipping; } }

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (Mathf.Abs(mClipOffset.x - value.x) > 0.001f || Mathf.Abs(mClipOffset.y - value.y) > 0.001f)
			{
				mClipOffset = value;
				if (onClipMove != null) onClipMove(this);
			}
		}
	}

	/// <summary>The clip rectangle without the offset: centre x, centre y, width, height.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set
		{
			if (Mathf.Abs(mClipRange.x - value.x) > 0.001f || Mathf.Abs(mClipRange.y - value.y) > 0.001f ||
				Mathf.Abs(mClipRange.z - value.z) > 0.001f || Mathf.Abs(mClipRange.w - value.w) > 0.001f)
			{
				mClipRange = value;
				SetDirty();
				if (onClipMove != null) onClipMove(this);
			}
		}
	}

	/// <summary>The clip rectangle with the offset applied; without clipping, the view size.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			Vector2 size = GetViewSize();
			if (mClipping != UIDrawCall.Clipping.None)
				return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
			return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
		}
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { if (mClipSoftness != value) { mClipSoftness = value; SetDirty(); } }
	}

	public float width { get { return GetViewSize().x; } }

	public float height { get { return GetViewSize().y; } }

	/// <summary>The clip size, or without clipping the size of the UI root's screen.</summary>
	public Vector2 GetViewSize()
	{
		if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		UIRoot rt = root;
		if (rt != null) return new Vector2(rt.activeWidth, rt.activeHeight);
		return new Vector2(UIRoot.defaultWidth, UIRoot.defaultHeight);
	}

	public Vector3[] localCorners
	{
		get
		{
			Vector4 cr = finalClipRegion;
			float x0 = cr.x - 0.5f * cr.z;
			float y0 = cr.y - 0.5f * cr.w;
			float x1 = x0 + cr.z;
			float y1 = y0 + cr.w;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			Transform t = cachedTransform;
			for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
			return c;
		}
	}

	public override void SetRect(float x, float y, float width, float height)
	{
		int finalWidth = Mathf.FloorToInt(width + 0.5f);
		int finalHeight = Mathf.FloorToInt(height + 0.5f);
		finalWidth = ((finalWidth >> 1) << 1);
		finalHeight = ((finalHeight >> 1) << 1);
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		pos.x = Mathf.Floor(x + 0.5f);
		pos.y = Mathf.Floor(y + 0.5f);
		if (finalWidth < 2) finalWidth = 2;
		if (finalHeight < 2) finalHeight = 2;
		baseClipRegion = new Vector4(pos.x, pos.y, finalWidth, finalHeight);
	}

	/// <summary>Whether the point (world space) is inside the clip region.</summary>
	public bool IsVisible(Vector3 worldPos)
	{
		if (mAlpha < 0.001f) return false;
		if (mClipping == UIDrawCall.Clipping.None || mClipping == UIDrawCall.Clipping.ConstrainButDontClip) return true;
		Vector3 p = cachedTransform.InverseTransformPoint(worldPos);
		Vector4 cr = finalClipRegion;
		return Mathf.Abs(p.x - cr.x) <= cr.z * 0.5f && Mathf.Abs(p.y - cr.y) <= cr.w * 0.5f;
	}

	/// <summary>Whether any part of the widget is inside the clip region.</summary>
	public bool IsVisible(UIWidget w)
	{
		if (w == null || !w.enabled || !NGUITools.GetActive(w.gameObject)) return false;
		if (mAlpha < 0.001f) return false;
		if (mClipping == UIDrawCall.Clipping.None || mClipping == UIDrawCall.Clipping.ConstrainButDontClip) return true;
		Vector3[] corners = w.worldCorners;
		Transform t = cachedTransform;
		Vector4 cr = finalClipRegion;
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		for (int i = 0; i < 4; ++i)
		{
			Vector3 p = t.InverseTransformPoint(corners[i]);
			minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
			minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
		}
		return !(maxX < cr.x - cr.z * 0.5f || minX > cr.x + cr.z * 0.5f || maxY < cr.y - cr.w * 0.5f || minY > cr.y + cr.w * 0.5f);
	}

	public bool Affects(UIWidget w) { return w != null && w.panel == this; }

	/// <summary>The offset that brings the rectangle (min, max, panel space) inside the clip region.</summary>
	public virtual Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		float offsetX = cr.z * 0.5f;
		float offsetY = cr.w * 0.5f;
		Vector2 minRect = new Vector2(min.x, min.y);
		Vector2 maxRect = new Vector2(max.x, max.y);
		Vector2 minArea = new Vector2(cr.x - offsetX, cr.y - offsetY);
		Vector2 maxArea = new Vector2(cr.x + offsetX, cr.y + offsetY);
		if (softBorderPadding && mClipping == UIDrawCall.Clipping.SoftClip)
		{
			minArea.x += mClipSoftness.x;
			minArea.y += mClipSoftness.y;
			maxArea.x -= mClipSoftness.x;
			maxArea.y -= mClipSoftness.y;
		}
		return NGUIMath.ConstrainRect(minRect, maxRect, minArea, maxArea);
	}

	/// <summary>Moves the target so that its widgets' bounds lie inside the clip region.</summary>
	public bool ConstrainTargetToBounds(Transform target, bool immediate)
	{
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(cachedTransform, target);
		Vector3 offset = CalculateConstrainOffset(bounds.min, bounds.max);
		if (offset.sqrMagnitude > 0f)
		{
			target.localPosition += offset;
			return true;
		}
		return false;
	}

	/// <summary>
	/// No draw calls exist in this stub, so these methods only set or clear a flag, whereas NGUI
	/// marks its draw calls for rebuilding or rebuilds them.
	/// </summary>
	public void SetDirty() { mRebuild = true; }

	public void Refresh() { mRebuild = true; }

	public void RebuildAllDrawCalls() { mRebuild = false; }

	public static void RebuildAll() { for (int i = 0; i < list.Count; ++i) list[i].mRebuild = true; }

	public static int nextUnusedDepth
	{
		get
		{
			int highest = int.MinValue;
			for (int i = 0, imax = list.Count; i < imax; ++i) highest = Mathf.Max(highest, list[i].depth);
			return highest == int.MinValue ? 0 : highest + 1;
		}
	}

	public static UIPanel Find(Transform trans) { return NGUITools.FindInParents<UIPanel>(trans); }

	protected override void OnEnable()
	{
		base.OnEnable();
		if (!list.Contains(this))
		{
			list.Add(this);
			list.Sort(CompareFunc);
		}
	}

	protected override void OnDisable()
	{
		list.Remove(this);
		base.OnDisable();
	}
}
