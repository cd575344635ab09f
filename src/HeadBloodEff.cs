/*
 * Drives a trailing progress bar: a drop waits 0.3 seconds, then drains from the old value to the
 * new one at 0.05 per second. Rises and sets without the effect jump at once.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class HeadBloodEff : MonoBehaviour
{
	UIProgressBar mProgressBar;
	public UIProgressBar cachedProgressBar
	{
		get
		{
			if (mProgressBar == null)
			{
				mProgressBar = GetComponent<UIProgressBar>();
			}

			return mProgressBar;
		}
	}
	private const float showEffWaitTime = 0.3f;
	private float from = 0.0f;
	private float to = 0.0f;
	private bool isBloods = false;
	private int m_newCount;
	private int m_oldCount;
	void Update()
	{
		if (needUpdate)
		{
			if (runTime > showEffWaitTime)
			{
				// Example: falling from 0.8 to 0.5 drains for 6 seconds after the wait; value
				// clamps at to, so it never undershoots.
				float value = from - Time.deltaTime / 20;
				setFormValue = value < to ? to : value;
				if ((from - to) < 0.001)
				{
					needUpdate = false;
					runTime = 0;
				}
			}
			runTime += Time.deltaTime;
		}
	}
	
	public float SetCurValue
	{
		set
		{			
			to = value;
			// Only decreases animate. runTime is not reset here, so a new drop during a drain
			// continues without a fresh wait.
			needUpdate = to < from;
			if (!needUpdate)
			{
				setFormValue = to;
				runTime = 0;
			}
		}
	}
	public void SetCurValueEffect(float value, bool isPlayEffect)
	{
		to = value;
		needUpdate = isPlayEffect;
		if (!needUpdate)
		{
			setFormValue = to;
			runTime = 0;
		}
	}
	private float setFormValue
	{
		set
		{
			if (cachedProgressBar != null)
			{
				from = value;
				cachedProgressBar.value = value;//as "缓动栏"的最终值;
			}
		}
	}
	float runTime = 0.0f;
	bool needUpdate = false;
}
