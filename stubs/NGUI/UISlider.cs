// Stand-in for NGUI's UISlider: a progress bar that the player can set.
using UnityEngine;

public class UISlider : UIProgressBar
{

	public bool isColliderEnabled
	{
		get
		{
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
	}

	[System.Obsolete("Use 'value' instead")]
	public float sliderValue { get { return value; } set { this.value = value; } }
}
