// Stand-in for NGUI's TweenWidth: changes the width of the object's widget.
using UnityEngine;

/// <summary>
/// Unlike NGUI's TweenWidth, there is no updateTable option, so no parent UITable is repositioned.
/// </summary>
public class TweenWidth : UITweener
{
	public int from = 100;
	public int to = 100;

	UIWidget mWidget;

	public UIWidget cachedWidget { get { if (mWidget == null) mWidget = GetComponent<UIWidget>(); return mWidget; } }

	public int value
	{
		get { return cachedWidget != null ? cachedWidget.width : 0; }
		set { if (cachedWidget != null) cachedWidget.width = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.RoundToInt(from * (1f - factor) + to * factor);
	}

	public static TweenWidth Begin(UIWidget widget, float duration, int width)
	{
		TweenWidth comp = UITweener.Begin<TweenWidth>(widget.gameObject, duration);
		comp.from = widget.width;
		comp.to = width;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	public override void SetStartToCurrentValue() { from = value; }

	public override void SetEndToCurrentValue() { to = value; }
}
