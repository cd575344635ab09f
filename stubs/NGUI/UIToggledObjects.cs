// Stand-in for NGUI's UIToggledObjects: shows the "activate" objects and hides the
// "deactivate" ones while the toggle of its object is checked, and the other way round.
using System.Collections.Generic;
using UnityEngine;

public class UIToggledObjects : MonoBehaviour
{
	public List<GameObject> activate;
	public List<GameObject> deactivate;

	protected virtual void Awake()
	{
		UIToggle toggle = GetComponent<UIToggle>();
		if (toggle != null) EventDelegate.Add(toggle.onChange, Toggle);
	}

	public void Toggle()
	{
		if (UIToggle.current == null) return;
		bool val = UIToggle.current.value;
		if (enabled)
		{
			if (activate != null) for (int i = 0; i < activate.Count; ++i) Set(activate[i], val);
			if (deactivate != null) for (int i = 0; i < deactivate.Count; ++i) Set(deactivate[i], !val);
		}
	}

	void Set(GameObject go, bool state)
	{
		if (go != null) NGUITools.SetActive(go, state);
	}
}
