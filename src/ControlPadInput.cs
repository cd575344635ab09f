/*
 * Drives an on-screen virtual joystick and reports its direction to listeners. OnFirstDrag moves
 * the pad background to the touch point, shows the knob and registers a Move input on the shared
 * blackboard. OnDragging then turns the knob offset into a 0–359 degree angle. It raises the begin
 * callback once and the drag callback on each large enough change. OnFirstDrop or OnDisable puts
 * the pad back at its rest spot and raises the end callback. m_degree is the state these methods
 * share, and -1 means no direction has been reported yet.
 */
using UnityEngine;
using System;
using Common;

public class ControlPadInput : UIScene {
	public delegate void JoystickEventHandle(int degree);
	public delegate void ActionButtonHandle(int action, bool isPress);
	public JoystickEventHandle onJoystickDragBegin;
	public JoystickEventHandle onJoystickDrag;
	public JoystickEventHandle onJoystickDragEnd;
	public ActionButtonHandle onActionButton;
	const int m_minDegreeToDrag = 5;
    private PelnoTra.PlayerBT.Blackboard blackBoard { get { return PelnoTra.LPersistentData.backboard; } }

    Transform transBg;
	Transform transPoint;

	protected override void OnUIResLoaded ()
	{
		Input.simulateMouseWithTouches = true;
		transBg = this.rootTransform.FindChild("SpBg");
		transPoint = transBg.FindChild("Point");

		// Converts screen pixels to UI units by dividing the UI root's active height by the screen
		// height. For example, 720 / 1080 gives 0.667.
		uiScale = (float)Common.UIManager.Instance.root.GetComponent<UIRoot>().activeHeight / ScreenTool.height;
		transBg.localPosition = new Vector3(145, 145, 0);
		transPoint.gameObject.SetActive(false);
	}

	private void OnDisable()
	{
		OnReset();

		if (onJoystickDragEnd != null)
		{
			// The end callback always gets 0 here, not the last reported angle.
			onJoystickDragEnd(0);
		}
	}

    /// <summary>
    /// Last angle reported to listeners, or -1 while no drag has been reported since the last
    /// reset.
    /// </summary>
    private int m_degree = -1;

    /// <summary>
    /// Passing true shows the pad and enables this component, and passing false hides and disables
    /// it. Disabling triggers OnDisable.
    /// </summary>
    public void isHideControl(bool hide)
	{
		transBg.gameObject.SetActive(hide);
		this.enabled = hide;
	}
	public void OnDragging(Vector3 hitPos)
	{
		ResetPos(hitPos);
		Vector3 point = transPoint.localPosition;
		float radian = Mathf.Atan2(point.y, point.x);
		// Converts radians to whole degrees. A knob at (0, 50) gives 90, and one at (0, -50) gives
		// -90.
		int degree = (int)(Mathf.Round(57.29578f * radian));
		// Wraps negative angles into 0–359, so -90 becomes 270.
		degree = (degree + 360) % 360;
		// Small moves under 5 degrees are ignored. The check is a plain absolute difference, so
		// 358 and 2 count as a change.
		if (degree == m_degree || (m_degree != -1 && Math.Abs(m_degree - degree) < m_minDegreeToDrag))
			return;
		if (m_degree == -1) onJoystickDragBegin(degree);
		m_degree = degree;
		onJoystickDrag(m_degree);
	}

    float uiScale = 1;
	public void OnFirstDrag(Vector3 startPos, Vector3 nowPos)
    {
        PelnoTra.PlayerBT.Blackboard bb = this.blackBoard;
        if (bb != null)
        {
            bb.InsertInput(PelnoTra.PlayerBT.Blackboard.InputPriorityType.Move);
        }

        transBg.localPosition = startPos * uiScale;
		if (!transPoint.gameObject.activeSelf)
		transPoint.gameObject.SetActive(true);
		ResetPos(nowPos);

		//任務寻路打断
		TaskManager.GetInstance().ClearTaskRunningData();
    }
	void ResetPos(Vector3 targetPos)
	{
		targetPos *= uiScale;
		// Keeps the knob within the pad radius. With the background at (145,145) and a target at
		// (245,145), the distance is 100, so the knob goes to (79,0).
		if (Vector3.Distance(targetPos, transBg.localPosition) > 80)
		{
			Vector3 rDir = transBg.localPosition - targetPos;
			transPoint.localPosition = -rDir.normalized * 79;
		}
		else
		{
			transPoint.localPosition = targetPos - transBg.localPosition;
		}
	}

	public void OnFirstDrop()
	{
        if (transBg == null) return;

        transBg.localPosition = new Vector3(145, 145, 0);
        if (transPoint.gameObject.activeSelf)
        transPoint.gameObject.SetActive(false);

		// The end callback only fires if some angle was actually reported during this drag.
		if (m_degree != -1 && onJoystickDragEnd != null)
		{
			onJoystickDragEnd(m_degree);
		}

        this.OnReset();
	}

	private void OnReset()
	{
        m_degree = -1;
        PelnoTra.PlayerBT.Blackboard bb = this.blackBoard;
        if (bb != null)
        {
            bb.CancelInput(PelnoTra.PlayerBT.Blackboard.InputPriorityType.Move);
        }
	}

    private void LateUpdate()
    {
        if (!hasLoaded)
        {
            return;
        }
    }
}
