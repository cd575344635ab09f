// Stand-in for NGUI's UIRect: the base of widgets and panels (anchors, alpha, cached
// transform, the OnAwake/OnStart/OnUpdate hooks). The lifecycle messages are protected so that
// the player loop finds them on derived classes too.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;
		[System.NonSerialized] public UIRect rect;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		/// <summary>
		/// Unlike NGUI, which picks whichever of the three offsets is nearest to zero and sets
		/// relative 0, 0.5 or 1 to match, this stub always takes relative 0 with the first offset.
		/// </summary>
		public void SetToNearest(float abs0, float abs1, float abs2) { Set(0f, abs0); }
	}

	public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	protected GameObject mGo;
	protected Transform mTrans;
	protected bool mStarted = false;
	protected bool mChanged = true;
	[System.NonSerialized] public float finalAlpha = 1f;

	UIRect mParent;
	bool mParentFound = false;

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public abstract float alpha { get; set; }

	public abstract float CalculateFinalAlpha(int frameID);

	public bool isFullyAnchored { get { return leftAnchor.target && rightAnchor.target && topAnchor.target && bottomAnchor.target; } }

	public virtual bool isAnchoredHorizontally { get { return leftAnchor.target || rightAnchor.target; } }

	public virtual bool isAnchoredVertically { get { return bottomAnchor.target || topAnchor.target; } }

	public bool isAnchored { get { return isAnchoredHorizontally || isAnchoredVertically; } }

	public virtual bool canBeAnchored { get { return true; } }

	/// <summary>The nearest UIRect among the parents.</summary>
	public UIRect parent
	{
		get
		{
			if (!mParentFound)
			{
				mParentFound = true;
				mParent = cachedTransform.parent != null ? NGUITools.FindInParents<UIRect>(cachedTransform.parent) : null;
			}
			return mParent;
		}
	}

	public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(cachedTransform); } }

	public virtual void ParentHasChanged()
	{
		mParentFound = false;
		mChanged = true;
	}

	/// <summary>
	/// includeChildren is ignored in this stub; in NGUI, passing true also invalidates the child
	/// rects.
	/// </summary>
	public virtual void Invalidate(bool includeChildren) { mChanged = true; }

	/// <summary>Anchors all four sides to the object's edges.</summary>
	public void SetAnchor(Transform t)
	{
		leftAnchor.target = t;
		rightAnchor.target = t;
		topAnchor.target = t;
		bottomAnchor.target = t;
		leftAnchor.relative = 0f;
		rightAnchor.relative = 1f;
		bottomAnchor.relative = 0f;
		topAnchor.relative = 1f;
		mChanged = true;
	}

	public void SetAnchor(GameObject go) { SetAnchor(go != null ? go.transform : null); }

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.target = t;
		rightAnchor.target = t;
		topAnchor.target = t;
		bottomAnchor.target = t;
		leftAnchor.relative = 0f;
		rightAnchor.relative = 1f;
		bottomAnchor.relative = 0f;
		topAnchor.relative = 1f;
		leftAnchor.absolute = left;
		rightAnchor.absolute = right;
		bottomAnchor.absolute = bottom;
		topAnchor.absolute = top;
		mChanged = true;
	}

	public void ResetAnchors()
	{
		leftAnchor.target = null;
		rightAnchor.target = null;
		topAnchor.target = null;
		bottomAnchor.target = null;
	}

	public void UpdateAnchors() { OnAnchor(); }

	protected virtual void OnAnchor() { }

	public abstract void SetRect(float x, float y, float width, float height);

	protected virtual void OnEnable()
	{
		mParentFound = false;
		if (mStarted) OnInit();
	}

	protected virtual void OnInit() { mChanged = true; }

	protected virtual void OnDisable() { }

	protected virtual void Awake()
	{
		mStarted = false;
		mGo = gameObject;
		mTrans = transform;
		OnAwake();
	}

	protected virtual void OnAwake() { }

	protected virtual void Start()
	{
		mStarted = true;
		OnInit();
		OnStart();
	}

	protected virtual void OnStart() { }

	protected virtual void Update()
	{
		// Unlike NGUI, Update never refreshes the anchors, whatever updateAnchors is set to; here
		// they change only through an explicit UpdateAnchors call.
		if (!mStarted) return;
		OnUpdate();
	}

	protected virtual void OnUpdate() { }

	protected virtual void OnDestroy() { OnFinish(); }

	/// <summary>Called once when the rect goes away (this copy's addition to NGUI).</summary>
	protected virtual void OnFinish() { }
}
