// Stand-in for NGUI's UIWidget: a rectangle with colour, alpha, size, pivot and depth. Nothing
// is drawn here; the state is kept for the game to read back, and the box collider follows the
// size when asked.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	public delegate void OnDimensionsChanged();
	public delegate void OnPostFillCallback(UIWidget widget, int bufferOffset, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols);
	public delegate bool HitCheck(Vector3 worldPos);

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public OnDimensionsChanged onChange;
	public OnPostFillCallback onPostFill;
	public HitCheck hitCheck;
	public bool autoResizeBoxCollider = false;
	public bool hideIfOffScreen = false;
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;
	[System.NonSerialized] public UIPanel panelOverride;
	[System.NonSerialized] public UIDrawCall drawCall;
	[System.NonSerialized] public bool fillGeometry = true;

	protected Vector4 mDrawRegion = new Vector4(0f, 0f, 1f, 1f);
	protected bool mMoved = false;

	public Vector4 drawRegion
	{
		get { return mDrawRegion; }
		set
		{
			if (mDrawRegion != value)
			{
				mDrawRegion = value;
				MarkAsChanged();
			}
		}
	}

	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(pivot); } }

	public int width
	{
		get { return mWidth; }
		set
		{
			int min = minWidth;
			if (value < min) value = min;
			if (mWidth != value && keepAspectRatio != AspectRatioSource.BasedOnHeight) SetDimensions(value, mHeight);
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			int min = minHeight;
			if (value < min) value = min;
			if (mHeight != value && keepAspectRatio != AspectRatioSource.BasedOnWidth) SetDimensions(mWidth, value);
		}
	}

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mColor = value;
				MarkAsChanged();
			}
		}
	}

	public override float alpha
	{
		get { return mColor.a; }
		set
		{
			if (mColor.a != value)
			{
				mColor.a = value;
				MarkAsChanged();
			}
		}
	}

	public bool isVisible { get { return finalAlpha > 0.001f && NGUITools.GetActive(this); } }

	/// <summary>
	/// Here this only mirrors isVisible; NGUI's widget reports whether its built geometry holds any
	/// vertices.
	/// </summary>
	public bool hasVertices { get { return isVisible; } }

	public Pivot rawPivot
	{
		get { return mPivot; }
		set { if (mPivot != value) { mPivot = value; MarkAsChanged(); } }
	}

	/// <summary>Changing the pivot keeps the widget where it is on screen, as in NGUI.</summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				Vector3 before = localCorners[0];
				mPivot = value;
				Vector3 after = localCorners[0];
				Transform t = cachedTransform;
				Vector3 pos = t.localPosition;
				Vector3 scale = t.localScale;
				pos.x += (before.x - after.x) * scale.x;
				pos.y += (before.y - after.y) * scale.y;
				t.localPosition = pos;
				MarkAsChanged();
			}
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				MarkAsChanged();
			}
		}
	}

	public int raycastDepth
	{
		get
		{
			UIPanel p = panel;
			return p != null ? mDepth + p.depth * 1000 : mDepth;
		}
	}

	/// <summary>Corners relative to the widget's own transform: bottom-left, top-left, top-right, bottom-right.</summary>
	public virtual Vector3[] localCorners
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public virtual Vector2 localSize
	{
		get
		{
			Vector3[] cr = localCorners;
			return cr[2] - cr[0];
		}
	}

	public Vector3 localCenter
	{
		get
		{
			Vector3[] cr = localCorners;
			return Vector3.Lerp(cr[0], cr[2], 0.5f);
		}
	}

	public virtual Vector3[] worldCorners
	{
		get
		{
			Vector3[] local = localCorners;
			Vector3[] world = new Vector3[4];
			Transform wt = cachedTransform;
			for (int i = 0; i < 4; ++i) world[i] = wt.TransformPoint(local[i]);
			return world;
		}
	}

	public Vector3 worldCenter { get { return cachedTransform.TransformPoint(localCenter); } }

	/// <summary>The drawn rectangle in local space: x0, y0, x1, y1.</summary>
	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 offset = pivotOffset;
			float fw = -offset.x * mWidth;
			float fh = -offset.y * mHeight;
			float fx = fw + mWidth;
			float fy = fh + mHeight;
			return new Vector4(
				mDrawRegion.x == 0f ? fw : Mathf.Lerp(fw, fx, mDrawRegion.x),
				mDrawRegion.y == 0f ? fh : Mathf.Lerp(fh, fy, mDrawRegion.y),
				mDrawRegion.z == 1f ? fx : Mathf.Lerp(fw, fx, mDrawRegion.z),
				mDrawRegion.w == 1f ? fy : Mathf.Lerp(fh, fy, mDrawRegion.w));
		}
	}

	public virtual Material material
	{
		get { return mMat; }
		// The material is stored and returned here; NGUI's base UIWidget returns null and throws
		// NotImplementedException on a set.
		set { mMat = value; MarkAsChanged(); }
	}
	Material mMat;

	public virtual Texture mainTexture
	{
		get
		{
			Material mat = material;
			return mat != null ? mat.mainTexture : null;
		}
		// A set is silently ignored here; NGUI's base UIWidget throws NotImplementedException
		// instead.
		set { }
	}

	public virtual Shader shader
	{
		get
		{
			Material mat = material;
			return mat != null ? mat.shader : null;
		}
		// A set is silently ignored here; NGUI's base UIWidget throws NotImplementedException
		// instead.
		set { }
	}

	public virtual Vector4 border { get { return Vector4.zero; } set { } }

	public virtual int minWidth { get { return 2; } }

	public virtual int minHeight { get { return 2; } }

	/// <summary>The panel that the widget belongs to: the nearest one among its parents.</summary>
	public UIPanel panel
	{
		get
		{
			if (panelOverride != null) return panelOverride;
			// Searched afresh on every read and null when no parent holds a panel; NGUI's widget
			// caches its panel and can create one.
			return NGUITools.FindInParents<UIPanel>(cachedTransform);
		}
		set { panelOverride = value; }
	}

	public virtual void SetDimensions(int w, int h)
	{
		if (mWidth != w || mHeight != h)
		{
			mWidth = w;
			mHeight = h;
			if (keepAspectRatio == AspectRatioSource.BasedOnWidth)
				mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
			else if (keepAspectRatio == AspectRatioSource.BasedOnHeight)
				mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
			else if (keepAspectRatio == AspectRatioSource.Free)
				aspectRatio = mWidth / (float)mHeight;
			mMoved = true;
			if (autoResizeBoxCollider) ResizeCollider();
			MarkAsChanged();
			if (onChange != null && mStarted) onChange();
		}
	}

	/// <summary>Places the widget over the rectangle (x, y: bottom-left corner in the parent's space).</summary>
	public override void SetRect(float x, float y, float width, float height)
	{
		Vector2 po = pivotOffset;
		float fx = Mathf.Lerp(x, x + width, po.x);
		float fy = Mathf.Lerp(y, y + height, po.y);
		int finalWidth = Mathf.FloorToInt(width + 0.5f);
		int finalHeight = Mathf.FloorToInt(height + 0.5f);
		if (po.x == 0.5f) finalWidth = ((finalWidth >> 1) << 1);
		if (po.y == 0.5f) finalHeight = ((finalHeight >> 1) << 1);
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		pos.x = Mathf.Floor(fx + 0.5f);
		pos.y = Mathf.Floor(fy + 0.5f);
		if (finalWidth < minWidth) finalWidth = minWidth;
		if (finalHeight < minHeight) finalHeight = minHeight;
		t.localPosition = pos;
		this.width = finalWidth;
		this.height = finalHeight;
	}

	/// <summary>Sizes the box collider of the object to the widget's rectangle.</summary>
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector4 dr = drawingDimensions;
		Vector4 b = border;
		float x0 = dr.x - b.x, y0 = dr.y - b.y, x1 = dr.z + b.z, y1 = dr.w + b.w;
		box.center = new Vector3((x0 + x1) * 0.5f, (y0 + y1) * 0.5f, box.center.z);
		box.size = new Vector3(x1 - x0, y1 - y0, box.size.z);
	}

	/// <summary>
	/// Only raises the flag here; NGUI's widget also tells its panel to rebuild the draw call.
	/// </summary>
	public virtual void MarkAsChanged() { mChanged = true; }

	public void SetDirty() { MarkAsChanged(); }

	public virtual void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		pos.z = Mathf.Round(pos.z);
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		t.localPosition = pos;
		Vector3 ls = t.localScale;
		t.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
	}

	public override float CalculateFinalAlpha(int frameID)
	{
		UIRect pt = parent;
		finalAlpha = pt != null ? pt.CalculateFinalAlpha(frameID) * mColor.a : mColor.a;
		return finalAlpha;
	}

	/// <summary>
	/// Always false because no geometry is built here; NGUI's widget rebuilds its vertices and
	/// reports whether they changed.
	/// </summary>
	public virtual bool UpdateGeometry(int frame) { return false; }

	/// <summary>Fills the geometry buffers; a plain widget has none.</summary>
	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols) { }

	public static int FullCompareFunc(UIWidget left, UIWidget right)
	{
		int val = UIPanel.CompareFunc(left.panel, right.panel);
		return val == 0 ? PanelCompareFunc(left, right) : val;
	}

	public static int PanelCompareFunc(UIWidget left, UIWidget right)
	{
		if (left.mDepth < right.mDepth) return -1;
		if (left.mDepth > right.mDepth) return 1;
		return 0;
	}

	protected override void OnStart()
	{
		if (autoResizeBoxCollider) ResizeCollider();
	}

	protected override void OnUpdate() { }
}
