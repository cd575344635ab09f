/*
 * Makes a widget and all of its child transforms pass press and drag input to the enclosing
 * DragablePanel, and moves the widget back to a stored position or one page away. Init must run
 * first: it finds the panel, sizes the widget and its collider from the panel's clip region,
 * subscribes Press and Drag on every child through UIEventListener, and prepares disabled
 * SpringPosition and TweenPosition components. Drag events only store the latest delta. The panel
 * hears of a drag when the pointer leaves or passes over an object and that delta lies along the
 * panel's axis. ResetOriginalPos, SpringBegin and TweenPosBegin share mOriginalLocation and set
 * the panel's Moving flag for the length of each animation.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class DragableObject : UIWidget
{
	/// <summary>
	/// Set by ResetOriginalPos. SpringBegin returns to it, and TweenPosBegin offsets from it.
	/// </summary>
	Vector3 mOriginalLocation = Vector3.zero;
	/// <summary>
	/// Latest delta from OnDrag, read by DragFinish and cleared only when DragFinish gets past its
	/// controller and axis checks.
	/// </summary>
	Vector2 mDelta = Vector2.zero;
	[SerializeField]
	[HideInInspector]
	DragablePanel mDragablePanel;
	SpringPosition mSpringPos;
	TweenPosition mTweenPosition;
	bool mIsTweenStarted;
	bool mIsSpringStarted;
	/// <summary>
	/// Filled in Init, then emptied by OnFinish after unsubscribing. GetComponentsInChildren also
	/// returns this object's own transform, so the widget itself gets the handlers.
	/// </summary>
	List<Transform> mEventListenerList = new List<Transform>();

	public void Init()
	{
		mDragablePanel = NGUITools.FindInParents<DragablePanel>(transform);
		var col = gameObject.GetComponent<BoxCollider>();
		if (col != null && mDragablePanel != null)
		{
			var panel = mDragablePanel.GetComponent<UIPanel>();
			var v4 = panel.baseClipRegion;
			// The clip region values are passed straight to SetRect, and ResizeCollider then fits
			// the BoxCollider to the new rect.
			SetRect(v4.x, v4.y, v4.z, v4.w);
			ResizeCollider();
		}
		mEventListenerList.AddRange(GetComponentsInChildren<Transform>());
		if (mEventListenerList.Count > 0)
		{
			for (int i = 0; i < mEventListenerList.Count; i++)
			{
				UIEventListener.Get(mEventListenerList[i].gameObject).onPress += Press;
				UIEventListener.Get(mEventListenerList[i].gameObject).onDrag += Drag;
			}
		}
		var sp = gameObject.GetComponent<SpringPosition>();
		if (sp == null)
		{
			sp = gameObject.AddComponent<SpringPosition>();
		}
		mSpringPos = sp;
		// Both components start disabled so they cannot move the object until SpringBegin or
		// TweenPosBegin starts them.
		mSpringPos.enabled = false;
		var tp = gameObject.GetComponent<TweenPosition>();
		if (tp == null)
		{
			tp = gameObject.AddComponent<TweenPosition>();
		}
		mTweenPosition = tp;
		mTweenPosition.enabled = false;
	}

	protected override void OnFinish()
	{
		if (mEventListenerList.Count > 0)
		{
			for (int i = 0; i < mEventListenerList.Count; i++)
			{
				// A child may already be destroyed by the time OnFinish runs, so it is skipped
				// instead of being passed to UIEventListener.Get.
				if (mEventListenerList[i] != null)
				{
					UIEventListener.Get(mEventListenerList[i].gameObject).onPress -= Press;
					UIEventListener.Get(mEventListenerList[i].gameObject).onDrag -= Drag;
				}
			}
			mEventListenerList.Clear();
		}
	}

	private void OnPress(bool pressed)
	{
		// Presses from the controller scheme never reach the panel; DragFinish has the same guard
		// for drags.
		if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
		{
			return;
		}
		if (enabled && NGUITools.GetActive(gameObject) && mDragablePanel != null)
		{
			mDragablePanel.Press(pressed);
		}
	}

	void OnDrag(Vector2 delta)
	{
		mDelta = delta;
	}

	void OnDragOut(GameObject draggedObject)
	{
		DragFinish();
	}

	void OnDragOver(GameObject draggedObject)
	{
		DragFinish();
	}
	/// <summary>
	/// 拖动结束
	/// </summary>
	private void DragFinish()
	{
		if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
		{
			return;
		}

		// A horizontal panel drops a swipe where Y is larger than X; a vertical panel drops
		// one where X is larger than Y, e.g. delta (5,2).
		if (mDragablePanel.DirectionOfDrag == DragablePanel.DirOfDrag.Horizonal)
		{
			if (Mathf.Abs(mDelta.x) - Mathf.Abs(mDelta.y) < 0f)
			{
				return;
			}
		}
		else if (mDragablePanel.DirectionOfDrag == DragablePanel.DirOfDrag.Vertical)
		{
			if (Mathf.Abs(mDelta.y) - Mathf.Abs(mDelta.x) < 0f)
			{
				return;
			}
		}

		if (enabled && NGUITools.GetActive(gameObject) && mDragablePanel != null)
		{
			mDragablePanel.Drag();
		}

		// Not reached when the swipe is dropped, so a rejected delta stays until the next OnDrag
		// overwrites it.
		mDelta = Vector2.zero;
	}

	private void Press(GameObject go, bool state)
	{
		OnPress(state);
	}

	private void Drag(GameObject go, Vector2 delta)
	{
		OnDrag(delta);
	}

	#region -- Methods --

	/// <summary>
	/// 重置OriginalPos
	/// </summary>
	public void ResetOriginalPos()
	{
		mOriginalLocation = transform.localPosition;
	}

	/// <summary>
	/// 弹性缓冲到OriginalPos
	/// </summary>
	public void SpringBegin()
	{
		SpringPosition.Begin(gameObject, mOriginalLocation, 10);
		mIsSpringStarted = true;
		// onFinished is replaced on every call, so only the latest spring clears mIsSpringStarted
		// and the panel's Moving flag.
		mSpringPos.onFinished = () =>
		{
			mIsSpringStarted = false;
			mDragablePanel.Moving = false;
		};
		mDragablePanel.Moving = true;
	}

	/// <summary>
	/// 用TweenPosition方式平滑上下，防止剩余部分漏出
	/// </summary>
	public void TweenPosBegin(int dir)
	{
		// A zero direction is ignored only while a tween is running.
		if (dir == 0 && mIsTweenStarted)
		{
			return;
		}
		Vector3 targetPos = mOriginalLocation;
		if (mDragablePanel.DirectionOfDrag == DragablePanel.DirOfDrag.Horizonal)
		{
			// dir / |dir| keeps only the sign. For example, dir -3 gives -1, so the target is one
			// widget width left of mOriginalLocation, whatever the size of dir.
			targetPos.x += dir / Mathf.Abs(dir) * width;
		}
		else
		{
			targetPos.y += dir / Mathf.Abs(dir) * height;
		}
		TweenPosition.Begin(gameObject, 0.5f, targetPos);
		mIsTweenStarted = true;
		// When the tween ends, ResetOriginalPos makes the reached position the base for the next
		// move, and then the panel advances its shown index.
		mTweenPosition.SetOnFinished(() =>
		{
			ResetOriginalPos();
			mIsTweenStarted = false;
			mDragablePanel.Moving = false;
			mDragablePanel.ChangeShowIndex();
		});
		mDragablePanel.Lock = false;
		mDragablePanel.Moving = true;
	}

	#endregion
}
