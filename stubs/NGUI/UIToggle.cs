// Stand-in for NGUI's UIToggle: a check box or, with a group, one of a set of radio buttons.
// A click flips it; a change shows or hides the active sprite and runs onChange with
// UIToggle.current set. An unset active sprite is the child
// widget named Checkmark, Select, Selected or Check (the names the prefabs use).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	public static BetterList<UIToggle> list = new BetterList<UIToggle>();

	public static UIToggle current;

	public delegate bool Validate(bool choice);

	public int group = 0;
	public UIWidget activeSprite;
	public Animation activeAnimation;
	public bool startsActive = false;
	public bool instantTween = false;
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public Validate validator;

	[System.NonSerialized] bool mIsActive = true;
	[System.NonSerialized] bool mStarted = false;

	/// <summary>Whether it is checked; before Start this sets the starting state.</summary>
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone || !mStarted) Set(value);
		}
	}

	public bool isColliderEnabled
	{
		get
		{
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
	}

	/// <summary>The checked toggle of the group, or null.</summary>
	public static UIToggle GetActiveToggle(int group)
	{
		for (int i = 0; i < list.size; ++i)
		{
			UIToggle toggle = list[i];
			if (toggle != null && toggle.group == group && toggle.mIsActive) return toggle;
		}
		return null;
	}

	static readonly string[] s_activeSpriteNames = { "Checkmark", "Select", "Selected", "Check" };

	protected virtual void Awake()
	{
		if (activeSprite == null)
		{
			Transform t = transform;
			for (int n = 0; n < s_activeSpriteNames.Length && activeSprite == null; ++n)
			{
				for (int i = 0; i < t.childCount; ++i)
				{
					Transform child = t.GetChild(i);
					if (string.Equals(child.name, s_activeSpriteNames[n], System.StringComparison.OrdinalIgnoreCase))
					{
						activeSprite = child.GetComponent<UIWidget>();
						if (activeSprite != null) break;
					}
				}
			}
		}
	}

	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }

	protected virtual void OnDisable() { list.Remove(this); }

	protected virtual void Start()
	{
		if (mStarted) return;
		mIsActive = !startsActive;
		mStarted = true;
		bool instant = instantTween;
		instantTween = true;
		Set(startsActive);
		instantTween = instant;
	}

	protected virtual void OnClick()
	{
		if (enabled && isColliderEnabled) value = !value;
	}

	/// <summary>
	/// Sets the state now, even before Start, running onChange when it changes (this copy's
	/// addition to NGUI, used to switch tabs from code).
	/// </summary>
	public void SetValue(bool state)
	{
		if (!mStarted)
		{
			mStarted = true;
			mIsActive = !state;
			startsActive = state;
		}
		Set(state);
	}

	/// <summary>Sets the state; turning one of a group on turns the others of the group off.</summary>
	public void Set(bool state)
	{
		if (validator != null && !validator(state)) return;
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		}
		else if (mIsActive != state)
		{
			if (group != 0 && state)
			{
				for (int i = 0, imax = list.size; i < imax; )
				{
					UIToggle cb = list[i];
					if (cb != this && cb.group == group) cb.Set(false);
					if (list.size != imax)
					{
						imax = list.size;
						i = 0;
					}
					else ++i;
				}
			}
			mIsActive = state;
			if (activeSprite != null) activeSprite.alpha = mIsActive ? 1f : 0f;
			if (current == null)
			{
				UIToggle tog = current;
				current = this;
				try
				{
					EventDelegate.Execute(onChange);
				}
				finally
				{
					current = tog;
				}
			}
		}
	}
}
