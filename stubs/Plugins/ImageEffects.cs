// Stand-ins for camera image effects (Bloom, RippleGen): components that keep their settings;
// nothing is rendered here. A ripple runs for its duration and then switches itself off.
using UnityEngine;

public class Bloom : MonoBehaviour
{
}

public class RippleGen : MonoBehaviour
{
	public enum Type { In, Out }

	public Type m_type = Type.In;
	/// <summary>Seconds a ripple lasts.</summary>
	public float duration = 1f;

	float mElapsed = 0f;

	protected virtual void OnEnable() { mElapsed = 0f; }

	protected virtual void Update()
	{
		mElapsed += Time.deltaTime;
		if (mElapsed >= duration) enabled = false;
	}
}
