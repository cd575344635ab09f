// Stand-in for NGUI's UIButtonColor: tints the target widget by the button's state (normal,
// hover, pressed, disabled), fading over duration with TweenColor.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	[System.NonSerialized] protected Color mStartingColor;
	[System.NonSerialized] protected Color mDefaultColor;
	[System.NonSerialized] protected bool mInitDone = false;
	[System.NonSerialized] protected UIWidget mWidget;
	[System.NonSerialized] protected State mState = State.Normal;

	public State state { get { return mState; } set { SetState(value, false); } }

	/// <summary>The colour of the normal state.</summary>
	public Color defaultColor
	{
		get
		{
			if (!mInitDone) OnInit();
			return mDefaultColor;
		}
		set
		{
			if (!mInitDone) OnInit();
			mDefaultColor = value;
			State st = mState;
			mState = State.Disabled;
			SetState(st, false);
		}
	}

	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	public void ResetDefaultColor() { defaultColor = mStartingColor; }

	public void CacheDefaultColor()
	{
		if (!mInitDone) OnInit();
	}

	protected virtual void Start()
	{
		if (!mInitDone) OnInit();
		if (!isEnabled) SetState(State.Disabled, true);
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		if (tweenTarget != null) mWidget = tweenTarget.GetComponent<UIWidget>();
		if (mWidget != null)
		{
			mDefaultColor = mWidget.color;
			mStartingColor = mDefaultColor;
		}
		else
		{
			// A target without a UIWidget gets white as its default colour in this stub, unlike
			// NGUI, which first takes the colour of the target's renderer material or light and
			// clears tweenTarget when it finds neither.
			mDefaultColor = Color.white;
			mStartingColor = Color.white;
		}
	}

	protected virtual void OnEnable()
	{
		if (mInitDone) OnHover(UICamera.IsHighlighted(gameObject));
	}

	protected virtual void OnDisable()
	{
		if (mInitDone && tweenTarget != null)
		{
			SetState(State.Normal, true);
			TweenColor tc = tweenTarget.GetComponent<TweenColor>();
			if (tc != null)
			{
				tc.value = mDefaultColor;
				tc.enabled = false;
			}
		}
	}

	protected virtual void OnHover(bool isOver)
	{
		if (isEnabled)
		{
			if (!mInitDone) OnInit();
			if (tweenTarget != null) SetState(isOver ? State.Hover : State.Normal, false);
		}
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled)
		{
			if (!mInitDone) OnInit();
			if (tweenTarget != null) SetState(isPressed ? State.Pressed : State.Normal, false);
		}
	}

	protected virtual void OnDragOver()
	{
		if (isEnabled)
		{
			if (!mInitDone) OnInit();
			if (tweenTarget != null) SetState(State.Pressed, false);
		}
	}

	protected virtual void OnDragOut()
	{
		if (isEnabled)
		{
			if (!mInitDone) OnInit();
			if (tweenTarget != null) SetState(State.Normal, false);
		}
	}

	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone)
		{
			mInitDone = true;
			OnInit();
		}
		if (mState != state)
		{
			mState = state;
			UpdateColor(instant);
		}
	}

	public void UpdateColor(bool instant)
	{
		if (tweenTarget == null) return;
		Color c;
		switch (mState)
		{
			case State.Hover: c = hover; break;
			case State.Pressed: c = pressed; break;
			case State.Disabled: c = disabledColor; break;
			default: c = mDefaultColor; break;
		}
		if (instant || duration <= 0f)
		{
			UIWidget w = tweenTarget.GetComponent<UIWidget>();
			if (w != null) w.color = c;
			TweenColor running = tweenTarget.GetComponent<TweenColor>();
			if (running != null) running.enabled = false;
		}
		else
		{
			TweenColor.Begin(tweenTarget, duration, c);
		}
	}
}
