// Stand-in for NGUI's UIRoot: the top of a UI tree and its scaling. There is no screen here:
// the screen is taken to be the UI's own design size, so one UI unit is one pixel
// (pixelSizeAdjustment 1) unless defaultHeight is set otherwise.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

	public enum Constraint { Fit, Fill, FitWidth, FitHeight }

	/// <summary>The screen size that the stand-in assumes (there is no real screen).</summary>
	public static int defaultWidth = 1280;
	public static int defaultHeight = 720;

	public Scaling scalingStyle = Scaling.Constrained;
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
	public bool fitWidth = false;
	public bool fitHeight = true;
	public bool adjustByDPI = false;
	public bool shrinkPortraitUI = false;

	Transform mTrans;

	public Scaling activeScaling { get { return scalingStyle == Scaling.ConstrainedOnMobiles ? Scaling.Flexible : scalingStyle; } }

	public Constraint constraint
	{
		get
		{
			if (fitWidth) return fitHeight ? Constraint.Fit : Constraint.FitWidth;
			return fitHeight ? Constraint.FitHeight : Constraint.Fill;
		}
	}

	/// <summary>The UI height in UI units.</summary>
	public int activeHeight
	{
		get
		{
			if (activeScaling == Scaling.Flexible)
			{
				int h = defaultHeight;
				if (h < minimumHeight) return minimumHeight;
				if (h > maximumHeight) return maximumHeight;
				return h;
			}
			float aspect = defaultWidth / (float)defaultHeight;
			float initialAspect = manualWidth / (float)manualHeight;
			switch (constraint)
			{
				case Constraint.FitWidth: return Mathf.RoundToInt(manualWidth / aspect);
				case Constraint.Fit: return (initialAspect > aspect) ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
				case Constraint.Fill: return (initialAspect < aspect) ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
			}
			return manualHeight;
		}
	}

	/// <summary>The UI width in UI units.</summary>
	public int activeWidth { get { return Mathf.RoundToInt(activeHeight * (defaultWidth / (float)defaultHeight)); } }

	/// <summary>UI units per screen pixel.</summary>
	public float pixelSizeAdjustment { get { return GetPixelSizeAdjustment(defaultHeight); } }

	public float GetPixelSizeAdjustment(int height)
	{
		height = Mathf.Max(2, height);
		if (activeScaling == Scaling.Constrained) return (float)activeHeight / height;
		if (height < minimumHeight) return (float)minimumHeight / height;
		if (height > maximumHeight) return (float)maximumHeight / height;
		return 1f;
	}

	/// <summary>The pixel size adjustment of the root above the object, 1 without one.</summary>
	public static float GetPixelSizeAdjustment(GameObject go)
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(go);
		return root != null ? root.pixelSizeAdjustment : 1f;
	}

	protected virtual void Awake() { mTrans = transform; }

	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }

	protected virtual void OnDisable() { list.Remove(this); }

	protected virtual void Start() { UpdateScale(); }

	/// <summary>Scales the root so that activeHeight UI units fill the screen height.</summary>
	public void UpdateScale()
	{
		if (mTrans == null) mTrans = transform;
		float calcActiveHeight = activeHeight;
		if (calcActiveHeight > 0f)
		{
			float size = 2f / calcActiveHeight;
			Vector3 ls = mTrans.localScale;
			if (!(Mathf.Abs(ls.x - size) <= float.Epsilon) || !(Mathf.Abs(ls.y - size) <= float.Epsilon) || !(Mathf.Abs(ls.z - size) <= float.Epsilon))
				mTrans.localScale = new Vector3(size, size, size);
		}
	}

	public static void Broadcast(string funcName)
	{
		for (int i = 0, imax = list.Count; i < imax; ++i)
		{
			UIRoot root = list[i];
			if (root != null) root.gameObject.SendMessage(funcName, null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
