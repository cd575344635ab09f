// Stand-in for NGUI's UIScrollView: moves its content (this transform, with the panel's clip
// offset moving the other way) within the bounds of its widgets. Drags come from
// UIDragScrollView (Press/Drag); there is no momentum or spring here: moves are immediate (a
// spring's pull back comes right after the drag's end is told).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public static BetterList<UIScrollView> list = new BetterList<UIScrollView>();

	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public enum DragEffect { None, Momentum, MomentumAndSpring }

	public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits = false;
	public bool smoothDragStart = true;
	public bool iOSDragEmulation = true;
	public float scrollWheelFactor = 0.25f;
	public float momentumAmount = 35f;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	[HideInInspector] public Vector2 relativePositionOnReset = Vector2.zero;

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected bool mPressed = false;
	protected Vector3 mMomentum = Vector3.zero;
	protected Bounds mBounds;
	protected bool mCalculatedBounds = false;
	protected bool mShouldMove = false;
	protected bool mIgnoreCallbacks = false;
	protected bool mDragStarted = false;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	public bool isDragging { get { return mPressed && mDragStarted; } }

	/// <summary>The bounds of the content's widgets, in the panel's space.</summary>
	public virtual Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				if (mTrans == null) mTrans = transform;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans);
			}
			return mBounds;
		}
	}

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
	}

	public virtual bool shouldMoveHorizontally
	{
		get
		{
			float size = bounds.size.x;
			if (panel != null && panel.clipping == UIDrawCall.Clipping.SoftClip) size += panel.clipSoftness.x * 2f;
			return Mathf.RoundToInt(size - ViewSize().x) > 0;
		}
	}

	public virtual bool shouldMoveVertically
	{
		get
		{
			float size = bounds.size.y;
			if (panel != null && panel.clipping == UIDrawCall.Clipping.SoftClip) size += panel.clipSoftness.y * 2f;
			return Mathf.RoundToInt(size - ViewSize().y) > 0;
		}
	}

	protected virtual bool shouldMove
	{
		get
		{
			if (!disableDragIfFits) return true;
			if (panel == null) return true;
			return (canMoveHorizontally && shouldMoveHorizontally) || (canMoveVertically && shouldMoveVertically);
		}
	}

	/// <summary>Whether all the content fits in the view's height (this copy's addition to NGUI).</summary>
	public bool isVerticallyFits { get { return !shouldMoveVertically; } }

	/// <summary>Whether all the content fits in the view's width.</summary>
	public bool isHorizontallyFits { get { return !shouldMoveHorizontally; } }

	/// <summary>
	/// The horizontal drag amount now: 0 with the content at its start, 1 at its end (this copy's
	/// addition to NGUI; the inverse of SetDragAmount's x).
	/// </summary>
	public float curDragAmountX { get { return CurrentDragAmount().x; } }

	/// <summary>The vertical drag amount now: 0 with the content at its top, 1 at its bottom.</summary>
	public float curDragAmountY { get { return CurrentDragAmount().y; } }

	public Vector3 currentMomentum
	{
		get { return mMomentum; }
		set { mMomentum = value; mShouldMove = true; }
	}

	Vector2 ViewSize()
	{
		UIPanel p = panel;
		if (p == null) return Vector2.zero;
		Vector4 clip = p.finalClipRegion;
		return new Vector2(clip.z, clip.w);
	}

	void DragLimits(out float left, out float right, out float bottom, out float top, out Vector4 clip)
	{
		Bounds b = bounds;
		clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		left = b.min.x + hx;
		right = b.max.x - hx;
		bottom = b.min.y + hy;
		top = b.max.y - hy;
		if (panel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			left -= panel.clipSoftness.x;
			right += panel.clipSoftness.x;
			bottom -= panel.clipSoftness.y;
			top += panel.clipSoftness.y;
		}
	}

	Vector2 CurrentDragAmount()
	{
		if (panel == null) return Vector2.zero;
		float left, right, bottom, top;
		Vector4 clip;
		DragLimits(out left, out right, out bottom, out top, out clip);
		float x = (right - left) != 0f ? (clip.x - left) / (right - left) : 0f;
		float y = (bottom - top) != 0f ? (clip.y - top) / (bottom - top) : 0f;
		return new Vector2(x, y);
	}

	protected virtual void Awake()
	{
		mTrans = transform;
		mPanel = GetComponent<UIPanel>();
		if (mPanel != null && mPanel.clipping == UIDrawCall.Clipping.None)
		{
			if (mPanel.clipping != UIDrawCall.Clipping.ConstrainButDontClip) mPanel.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
		}
	}

	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }

	protected virtual void OnDisable() { list.Remove(this); }

	public void InvalidateBounds() { mCalculatedBounds = false; }

	/// <summary>Stops a running move; moves are immediate here, so only the momentum goes.</summary>
	public void DisableSpring() { mMomentum = Vector3.zero; }

	/// <summary>Pulls the content back inside the view; true if it had to move.</summary>
	public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }

	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		if (panel == null) return false;
		Bounds b = bounds;
		Vector3 constraint = mPanel.CalculateConstrainOffset(b.min, b.max);
		if (!horizontal) constraint.x = 0f;
		if (!vertical) constraint.y = 0f;
		if (constraint.sqrMagnitude > 0.1f)
		{
			MoveRelative(constraint);
			if (Mathf.Abs(constraint.x) > 0.01f) mMomentum.x = 0f;
			if (Mathf.Abs(constraint.y) > 0.01f) mMomentum.y = 0f;
			if (Mathf.Abs(constraint.z) > 0.01f) mMomentum.z = 0f;
			return true;
		}
		return false;
	}

	public void UpdateScrollbars() { UpdateScrollbars(true); }

	public virtual void UpdateScrollbars(bool recalculateBounds)
	{
		if (panel == null) return;
		if (recalculateBounds) mCalculatedBounds = false;
		if (horizontalScrollBar == null && verticalScrollBar == null) return;
		Vector2 amount = CurrentDragAmount();
		mIgnoreCallbacks = true;
		if (horizontalScrollBar != null) horizontalScrollBar.value = Mathf.Clamp01(amount.x);
		if (verticalScrollBar != null) verticalScrollBar.value = Mathf.Clamp01(amount.y);
		mIgnoreCallbacks = false;
	}

	/// <summary>
	/// Scrolls to the relative position: x 0 = left end, 1 = right end; y 0 = top, 1 = bottom.
	/// </summary>
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		if (mPanel == null) return;
		if (mTrans == null) mTrans = transform;
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		float left, right, bottom, top;
		Vector4 clip;
		DragLimits(out left, out right, out bottom, out top, out clip);
		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);
		if (!updateScrollbars)
		{
			Vector3 pos = mTrans.localPosition;
			if (canMoveHorizontally) pos.x += clip.x - ox;
			if (canMoveVertically) pos.y += clip.y - oy;
			mTrans.localPosition = pos;
		}
		if (canMoveHorizontally) clip.x = ox;
		if (canMoveVertically) clip.y = oy;
		Vector4 cr = mPanel.baseClipRegion;
		mPanel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
		if (updateScrollbars) UpdateScrollbars(false);
	}

	/// <summary>Puts the content back at its start (by contentPivot).</summary>
	public void ResetPosition()
	{
		if (NGUITools.GetActive(this))
		{
			mCalculatedBounds = false;
			Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
			SetDragAmount(pv.x, 1f - pv.y, false);
			SetDragAmount(pv.x, 1f - pv.y, true);
		}
	}

	/// <summary>Moves the content to the place its scroll bars show.</summary>
	public void UpdatePosition()
	{
		if (!mIgnoreCallbacks && (horizontalScrollBar != null || verticalScrollBar != null))
		{
			mIgnoreCallbacks = true;
			mCalculatedBounds = false;
			Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
			float x = (horizontalScrollBar != null) ? horizontalScrollBar.value : pv.x;
			float y = (verticalScrollBar != null) ? verticalScrollBar.value : 1f - pv.y;
			SetDragAmount(x, y, false);
			UpdateScrollbars(true);
			mIgnoreCallbacks = false;
		}
	}

	public void OnScrollBar()
	{
		if (!mIgnoreCallbacks)
		{
			mIgnoreCallbacks = true;
			float x = (horizontalScrollBar != null) ? horizontalScrollBar.value : 0f;
			float y = (verticalScrollBar != null) ? verticalScrollBar.value : 0f;
			SetDragAmount(x, y, false);
			mIgnoreCallbacks = false;
		}
	}

	/// <summary>Moves the content by the offset (panel space), the clip region the other way.</summary>
	public virtual void MoveRelative(Vector3 relative)
	{
		if (mTrans == null) mTrans = transform;
		mTrans.localPosition += relative;
		if (panel != null)
		{
			Vector2 co = mPanel.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			mPanel.clipOffset = co;
		}
		UpdateScrollbars(false);
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		if (mTrans == null) mTrans = transform;
		Vector3 a = mTrans.InverseTransformPoint(absolute);
		Vector3 b = mTrans.InverseTransformPoint(Vector3.zero);
		MoveRelative(a - b);
	}

	/// <summary>Press from a UIDragScrollView: a release ends the drag, restricts and notifies.</summary>
	public void Press(bool pressed)
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		if (pressed)
		{
			mCalculatedBounds = false;
			mShouldMove = shouldMove;
			if (!mShouldMove) return;
			mPressed = true;
			mDragStarted = false;
			mMomentum = Vector3.zero;
		}
		else if (mPressed)
		{
			mPressed = false;
			bool restrict = restrictWithinPanel && mPanel != null && mPanel.clipping != UIDrawCall.Clipping.None;
			// NGUI springs the content back over the next frames, so the drag's end is told while the
			// content is still past its edge; without a spring it is put back first.
			bool spring = dragEffect == DragEffect.MomentumAndSpring;
			if (restrict && !spring) RestrictWithinBounds(true, canMoveHorizontally, canMoveVertically);
			if (mDragStarted && onDragFinished != null) onDragFinished();
			if (restrict && spring) RestrictWithinBounds(false, canMoveHorizontally, canMoveVertically);
			mDragStarted = false;
			if (onStoppedMoving != null) onStoppedMoving();
		}
	}

	/// <summary>Drag from a UIDragScrollView: moves by the current touch's delta along the allowed axes.</summary>
	public void Drag()
	{
		if (!enabled || !NGUITools.GetActive(gameObject) || !mShouldMove) return;
		if (!mPressed) Press(true);
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null) onDragStarted();
		}
		Vector2 delta = UICamera.currentTouch != null ? UICamera.currentTouch.delta : Vector2.zero;
		Vector3 offset = new Vector3(delta.x, delta.y, 0f);
		if (movement == Movement.Horizontal) offset.y = 0f;
		else if (movement == Movement.Vertical) offset.x = 0f;
		else if (movement == Movement.Custom)
		{
			offset.x *= customMovement.x;
			offset.y *= customMovement.y;
		}
		if (mTrans == null) mTrans = transform;
		UIRoot rt = NGUITools.FindInParents<UIRoot>(gameObject);
		float adj = rt != null ? rt.pixelSizeAdjustment : 1f;
		offset *= adj;
		MoveRelative(offset);
		mMomentum = offset;
		if (onMomentumMove != null) onMomentumMove();
	}

	public void Scroll(float delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && scrollWheelFactor != 0f)
		{
			mCalculatedBounds = false;
			Vector3 offset = canMoveVertically ? new Vector3(0f, -delta * scrollWheelFactor * 100f, 0f) : new Vector3(delta * scrollWheelFactor * 100f, 0f, 0f);
			MoveRelative(offset);
			if (restrictWithinPanel) RestrictWithinBounds(true, canMoveHorizontally, canMoveVertically);
		}
	}
}
