// Stand-in for NGUI's UICamera: the event system. There is no screen or mouse here: the
// launcher turns typed commands into UICamera.Notify(go, "OnClick", null) and the like, which
// sends the message to every component of the object that handles it.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme { Mouse, Touch, Controller }

	public enum ClickNotification { None, Always, BasedOnDelta }

	public enum EventType { World_3D, UI_3D, World_2D, UI_2D }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public Camera pressedCam;
		public GameObject last;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public float pressTime = 0f;
		public float clickTime = 0f;
		public ClickNotification clickNotification = ClickNotification.Always;
		public bool touchBegan = true;
		public bool pressStarted = false;
		public bool dragStarted = false;
		public int touchID = -1;
	}

	public static BetterList<UICamera> list = new BetterList<UICamera>();

	public static ControlScheme currentScheme = ControlScheme.Mouse;
	public static MouseOrTouch currentTouch = null;
	public static int currentTouchID = -1;
	public static UICamera current = null;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static GameObject genericEventHandler;
	public static GameObject fallThrough;
	public static bool isDragging = false;
	public static GameObject hoveredObject;

	static Camera mCurrentCamera;
	static GameObject mSelected;
	static int mNotifying = 0;

	public EventType eventType = EventType.UI_3D;
	public bool useMouse = true;
	public bool useTouch = true;
	public bool useKeyboard = true;
	public bool useController = true;

	Camera mCam;

	/// <summary>The camera of the current event; outside events the last one, or the first UI camera.</summary>
	public static Camera currentCamera
	{
		get
		{
			if (mCurrentCamera != null) return mCurrentCamera;
			for (int i = 0; i < list.size; ++i)
				if (list[i] != null && list[i].cachedCamera != null) return list[i].cachedCamera;
			return Camera.main;
		}
		set { mCurrentCamera = value; }
	}

	public Camera cachedCamera
	{
		get
		{
			if (mCam == null) mCam = GetComponent<Camera>();
			return mCam;
		}
	}

	public static UICamera first { get { return list.size > 0 ? list[0] : null; } }

	public static Camera mainCamera { get { UICamera c = first; return c != null ? c.cachedCamera : null; } }

	public static UICamera eventHandler { get { return first; } }

	/// <summary>The selected object (input focus); changing it sends OnSelect(false) and OnSelect(true).</summary>
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject before = mSelected;
			mSelected = null;
			if (before != null) Notify(before, "OnSelect", false);
			mSelected = value;
			if (value != null) Notify(value, "OnSelect", true);
		}
	}

	public static bool inputHasFocus { get { return mSelected != null && mSelected.GetComponent<UIInput>() != null; } }

	void Awake()
	{
		if (mCurrentCamera == null) mCurrentCamera = cachedCamera;
	}

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }

	void OnDisable() { list.Remove(this); }

	/// <summary>
	/// Sends funcName(obj) to every component of an active object that has such a method, as
	/// NGUI does for each touch event; the current touch is the object's.
	/// </summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (mNotifying > 10) return;
		if (go == null || !NGUITools.GetActive(go)) return;
		bool ownTouch = currentTouch == null;
		if (ownTouch)
		{
			currentTouch = new MouseOrTouch();
			currentTouch.pressedCam = currentCamera;
		}
		currentTouch.current = go;
		if (funcName == "OnPress" && obj is bool && (bool)obj) currentTouch.pressed = go;
		if (funcName == "OnDrag" && obj is Vector2) currentTouch.delta = (Vector2)obj;
		UICamera before = current;
		if (current == null) current = first;
		++mNotifying;
		try
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
			if (genericEventHandler != null && genericEventHandler != go)
				genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			--mNotifying;
			current = before;
			if (ownTouch) currentTouch = null;
		}
	}

	public static bool IsHighlighted(GameObject go) { return hoveredObject == go; }

	public static bool IsPressed(GameObject go) { return currentTouch != null && currentTouch.pressed == go; }
}
