// Stand-in for NGUI's UIAnchor: keeps the object at a side of its container widget or, without
// one, of the screen. The screen is the UI root's design size (there is no real screen here).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	/// <summary>
	/// uiCamera is never read in this stub, unlike NGUI's UIAnchor, which uses the camera to anchor
	/// against the screen.
	/// </summary>
	public Camera uiCamera = null;
	public GameObject container = null;
	public Side side = Side.Center;
	public bool runOnlyOnce = true;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;
	[HideInInspector] public UIWidget widgetContainer;

	Transform mTrans;
	bool mStarted = false;

	protected virtual void Awake() { mTrans = transform; }

	protected virtual void Start()
	{
		mStarted = true;
		Update();
	}

	static Vector2 SideFactor(Side side)
	{
		float x = 0.5f, y = 0.5f;
		if (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) x = 0f;
		else if (side == Side.BottomRight || side == Side.Right || side == Side.TopRight) x = 1f;
		if (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) y = 0f;
		else if (side == Side.TopLeft || side == Side.Top || side == Side.TopRight) y = 1f;
		return new Vector2(x, y);
	}

	protected virtual void Update()
	{
		if (!mStarted) return;
		if (mTrans == null) mTrans = transform;
		if (container == null && widgetContainer != null) container = widgetContainer.gameObject;

		Vector2 f = SideFactor(side);
		Transform space = null;
		float x0, y0, w, h;
		UIWidget widget = container != null ? container.GetComponent<UIWidget>() : null;
		UIPanel panel = (container != null && widget == null) ? container.GetComponent<UIPanel>() : null;
		if (widget != null)
		{
			Vector3[] c = widget.localCorners;
			space = widget.cachedTransform;
			x0 = c[0].x; y0 = c[0].y; w = c[2].x - c[0].x; h = c[2].y - c[0].y;
		}
		else if (panel != null)
		{
			Vector4 cr = panel.finalClipRegion;
			space = panel.cachedTransform;
			x0 = cr.x - cr.z * 0.5f; y0 = cr.y - cr.w * 0.5f; w = cr.z; h = cr.w;
		}
		else
		{
			UIRoot rt = NGUITools.FindInParents<UIRoot>(mTrans);
			if (rt == null)
			{
				if (runOnlyOnce) enabled = false;
				return;
			}
			space = rt.transform;
			w = rt.activeWidth; h = rt.activeHeight;
			x0 = -w * 0.5f; y0 = -h * 0.5f;
		}

		Vector3 local = new Vector3(x0 + w * (f.x + relativeOffset.x) + pixelOffset.x, y0 + h * (f.y + relativeOffset.y) + pixelOffset.y, 0f);
		Vector3 world = space.TransformPoint(local);
		if (mTrans.parent != null)
		{
			Vector3 lp = mTrans.parent.InverseTransformPoint(world);
			lp.x = Mathf.Round(lp.x);
			lp.y = Mathf.Round(lp.y);
			lp.z = mTrans.localPosition.z;
			if (mTrans.localPosition != lp) mTrans.localPosition = lp;
		}
		else mTrans.position = world;

		if (runOnlyOnce && Application.isPlaying) enabled = false;
	}
}
