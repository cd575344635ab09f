// Stand-in for NGUI's UIProgressBar: a value from 0 to 1 shown by the foreground widget (its
// fill amount when it is a filled sprite, else its drawn region); a change runs onChange with
// UIProgressBar.current set. Views cannot hold references: an unset foreground is the child
// widget named Foreground (else the first child widget), an unset background the bar's own
// widget or its child named Background.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

	public delegate void OnDragFinished();

	public static UIProgressBar current;

	public OnDragFinished onDragFinished;
	public Transform thumb;

	[HideInInspector] [SerializeField] protected UIWidget mBG;
	[HideInInspector] [SerializeField] protected UIWidget mFG;
	[HideInInspector] [SerializeField] protected float mValue = 1f;
	[HideInInspector] [SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;

	protected Transform mTrans;
	protected bool mStarted = false;

	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public UIWidget foregroundWidget
	{
		get { return mFG; }
		set { if (mFG != value) { mFG = value; ForceUpdate(); } }
	}

	public UIWidget backgroundWidget
	{
		get { return mBG; }
		set { if (mBG != value) { mBG = value; ForceUpdate(); } }
	}

	public FillDirection fillDirection
	{
		get { return mFill; }
		set { if (mFill != value) { mFill = value; ForceUpdate(); } }
	}

	/// <summary>The value, 0 to 1 (snapped to the steps when there are some).</summary>
	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue != val)
			{
				float before = this.value;
				mValue = val;
				if (before != this.value)
				{
					ForceUpdate();
					if (current == null && NGUITools.GetActive(this) && EventDelegate.IsValid(onChange))
					{
						current = this;
						try
						{
							EventDelegate.Execute(onChange);
						}
						finally
						{
							current = null;
						}
					}
				}
			}
		}
	}

	public float alpha
	{
		get
		{
			if (mFG != null) return mFG.alpha;
			if (mBG != null) return mBG.alpha;
			return 1f;
		}
		set
		{
			if (mFG != null) mFG.alpha = value;
			if (mBG != null) mBG.alpha = value;
		}
	}

	protected bool isHorizontal { get { return mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft; } }

	protected bool isInverted { get { return mFill == FillDirection.RightToLeft || mFill == FillDirection.TopToBottom; } }

	protected virtual void Awake()
	{
		Transform t = cachedTransform;
		if (mFG == null)
		{
			Transform fg = FindChild(t, "Foreground");
			if (fg != null) mFG = fg.GetComponent<UIWidget>();
			for (int i = 0; mFG == null && i < t.childCount; ++i)
			{
				Transform child = t.GetChild(i);
				if (!string.Equals(child.name, "Background", System.StringComparison.OrdinalIgnoreCase) && !string.Equals(child.name, "Thumb", System.StringComparison.OrdinalIgnoreCase))
					mFG = child.GetComponent<UIWidget>();
			}
		}
		if (mBG == null)
		{
			mBG = GetComponent<UIWidget>();
			if (mBG == null)
			{
				Transform bg = FindChild(t, "Background");
				if (bg != null) mBG = bg.GetComponent<UIWidget>();
			}
		}
	}

	static Transform FindChild(Transform t, string name)
	{
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (string.Equals(child.name, name, System.StringComparison.OrdinalIgnoreCase)) return child;
		}
		return null;
	}

	protected virtual void Start()
	{
		mStarted = true;
		if (current == null && onChange != null && EventDelegate.IsValid(onChange))
		{
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = null;
			}
		}
		ForceUpdate();
	}

	/// <summary>Shows the value on the foreground widget.</summary>
	public virtual void ForceUpdate()
	{
		// In this stub the thumb is never moved and nothing happens without a foreground, whereas
		// NGUI also moves the thumb to the value even when there is no foreground.
		if (mFG == null) return;
		float v = value;
		UIBasicSprite sprite = mFG as UIBasicSprite;
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
		{
			if (sprite.fillDirection == UIBasicSprite.FillDirection.Horizontal || sprite.fillDirection == UIBasicSprite.FillDirection.Vertical)
				sprite.invert = isInverted;
			sprite.fillAmount = v;
		}
		else if (isHorizontal)
		{
			mFG.drawRegion = isInverted ? new Vector4(1f - v, 0f, 1f, 1f) : new Vector4(0f, 0f, v, 1f);
		}
		else
		{
			mFG.drawRegion = isInverted ? new Vector4(0f, 1f - v, 1f, 1f) : new Vector4(0f, 0f, 1f, v);
		}
	}
}
