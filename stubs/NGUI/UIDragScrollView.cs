// Stand-in for NGUI's UIDragScrollView: passes presses, drags and wheel scrolls on its object
// to the scroll view (its own, or the one above it).
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	Transform mTrans;
	bool mAutoFind = false;

	protected virtual void OnEnable()
	{
		mTrans = transform;
		if (scrollView == null) FindScrollView();
	}

	void FindScrollView()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(mTrans != null ? mTrans : transform);
		if (scrollView == null || (mAutoFind && sv != scrollView))
		{
			scrollView = sv;
			mAutoFind = true;
		}
	}

	protected virtual void Start() { FindScrollView(); }

	void OnPress(bool pressed)
	{
		if (scrollView != null && enabled && NGUITools.GetActive(gameObject)) scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && NGUITools.GetActive(this)) scrollView.Drag();
	}

	void OnScroll(float delta)
	{
		if (scrollView != null && NGUITools.GetActive(this)) scrollView.Scroll(delta);
	}
}
