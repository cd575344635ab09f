/*
 * Keeps screen-edge icons for tracked scene entities of the current stage, so the player can see
 * which way off-screen or distant targets lie. Static Add and Remove feed a shared list of
 * EntityImg records, but only while the panel is open. OnUpdate then projects each entity through
 * the camera every frame, and SetImg decides whether its icon shows and where on an inset screen
 * border it sits. SetCurSchedule moves to a new stage and drops icons tagged with other stages. It
 * also loads the stage target from config, which is a fallback position for entities without a
 * game object and is handed to PathHintMgr as its path target.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;
using PelnoTra;
using Common;
public class CopyHintPanel : UIScene
{
	/// <summary>
	/// Read when the instance is created, so later camera changes on the active scene are not
	/// picked up.
	/// </summary>
	private Camera m_camera = WorldState.activeScene.camera;
	/// <summary>
	/// Zero-based stage index; SetCurSchedule stores one less than the stage number it is given,
	/// and new icons are tagged with this value.
	/// </summary>
	private static int m_curSchedule = 0;
	/// <summary>
	/// Fallback world positions for entities whose game object is gone: the stage target and four
	/// points 2 units away diagonally, filled by SetCurSchedulePosition.
	/// </summary>
	private static Vector3[] m_curSchedulePos = new Vector3[5];
	/// <summary>
	/// Static so Add, Remove and SetCurSchedule can reach it without an instance; OnStart replaces
	/// it with an empty list.
	/// </summary>
	private static List<EntityImg> m_imgList = new List<EntityImg>();

	/// <summary>
	/// Provisional values; Initialize overwrites both with half the game size minus 30.
	/// </summary>
	private float m_screenHalfWidth = ScreenTool.width / 2 - 20;
	private float m_screenHalfHeight = ScreenTool.height / 2 - 20;
	/// <summary>
	/// Corners of the inset border rectangle, relative to the screen centre, in screen pixels.
	/// </summary>
	private Vector2 topRight = Vector2.zero;
	private Vector2 topLeft = Vector2.zero;
	private Vector2 bottomLeft = Vector2.zero;
	private Vector2 bottomRight = Vector2.zero;

	/// <summary>
	/// Distance from the local player beyond which an on-screen entity still gets an icon;
	/// overridden by the copyMapmonsterposition_range setting.
	/// </summary>
	private float m_distance = 20f;
	private static Transform m_offset;
	private static UISprite m_imgTemplate;
	private GameObject m_pathHint;
	/// <summary>
	/// Angles in degrees, counterclockwise from the positive x axis, of the top-right, top-left,
	/// bottom-left and bottom-right corners; SetImgPosition compares against them to pick the
	/// border edge a direction crosses.
	/// </summary>
	private float angle1;
	private float angle2;
	private float angle3;
	private float angle4;
	/// <summary>
	/// Scale from screen pixels to the UI root's local units, applied to every icon position.
	/// </summary>
	private static float m_pixelSizeAdjustmen = 0f;

	/// <summary>
	/// Opens the scene.
	/// </summary>
	/// <returns>The scene.</returns>
	public static CopyHintPanel Open()
	{
		CopyHintPanel scene = UIManager.Instance.FindUISceneByType<CopyHintPanel>(false);
		if (scene == null)
		{
			// Reuses a hidden existing instance instead of loading the prefab again.
			scene = UIManager.Instance.OpenScene<CopyHintPanel>("UI/Panel/CopyHintPanel/CopyHintPanel", false, true);
		}
		else
		{
			scene.gameObject.SetActive(true);
		}
		return scene;
	}

	/// <summary>
	/// Close this ui scene.
	/// </summary>
	public static void Close()
	{
		CopyHintPanel scene = UIManager.Instance.FindUISceneByType<CopyHintPanel>(false);
		if (scene != null)
		{
			UIManager.Instance.CloseScene(scene, true);
		}
	}

	protected override void OnUIResLoaded()
	{
		base.OnUIResLoaded();
		// Must run before OnStart, which deactivates the template and attaches PathHintMgr to the
		// PathHint object found here.
		m_offset = _rootTransform.FindChild("Anchor/Offset");
		m_imgTemplate = m_offset.FindChild("Monster").GetComponent<UISprite>();
		m_pathHint = m_offset.FindChild("PathHint").gameObject;
	}

	protected override void OnStart()
	{
		base.OnStart();
		// The template stays hidden, so clones made after this point start inactive until SetImg
		// shows them.
		m_imgTemplate.gameObject.SetActive(false);
		m_pathHint.AddComponent<PathHintMgr>();
		// Dropping the old list forgets icons from a previous opening; Add only records new ones
		// while the panel exists.
		m_imgList = new List<EntityImg>();
		Initialize();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		if (m_imgList.Count == 0)
		{
			return;
		}
		for (int i = 0; i < m_imgList.Count; i++)
		{
			EntityImg imgObj = m_imgList[i];
			Vector3 entityPos = Vector3.zero;
			// An entity with no game object falls back to the stage target spots: the first five
			// entries take one spot each, and later entries all share the centre spot.
			if (imgObj.monster.gameObject == null)
			{
				if (i < 5)
				{
					entityPos = m_curSchedulePos[i];
				}
				else
				{
					entityPos = m_curSchedulePos[0];
				}
			}
			else
			{
				entityPos = imgObj.monster.position;
			}
			SetImg(imgObj.obj, entityPos);
		}
	}

	protected override void OnPreDestroy()
	{
		base.OnPreDestroy();
	}

	private void Initialize()
	{
		// Inset by 30 pixels so icons stay inside the border. Example: a 1920x1080 game size gives
		// half sizes 930 and 510.
		m_screenHalfWidth = ScreenTool.GameSize.x / 2 - 30f;
		m_screenHalfHeight = ScreenTool.GameSize.y / 2 - 30f;
		UIRoot root = UIManager.Instance.root.GetComponent<UIRoot>();
		m_pixelSizeAdjustmen = root.pixelSizeAdjustment;
		topRight = new Vector2(m_screenHalfWidth, m_screenHalfHeight);
		topLeft = new Vector2(-m_screenHalfWidth, m_screenHalfHeight);
		bottomLeft = new Vector2(-m_screenHalfWidth, -m_screenHalfHeight);
		bottomRight = new Vector2(m_screenHalfWidth, -m_screenHalfHeight);
		// The factor converts radians to degrees. With 930 and 510 the corner angles come out near
		// 28.7, 151.3, 208.7 and 331.3; the lower two use 360 minus the acos result because acos
		// only covers 0 to 180.
		angle1 = (Mathf.Acos(Vector2.Dot(topRight.normalized, Vector2.right)) * 57.29578f);
		angle2 = (Mathf.Acos(Vector2.Dot(topLeft.normalized, Vector2.right)) * 57.29578f);
		angle3 = 360f - (Mathf.Acos(Vector2.Dot(bottomLeft.normalized, Vector2.right)) * 57.29578f);
		angle4 = 360f - (Mathf.Acos(Vector2.Dot(bottomRight.normalized, Vector2.right)) * 57.29578f);
		Database.Cfgglobalsetup cfgglobalsetup = Database.Cfgglobalsetup.Get("copyMapmonsterposition_range");
		if (cfgglobalsetup != null && cfgglobalsetup.setpara != null)
		{
			// Parsed with the invariant culture so a decimal point reads the same on every locale;
			// a malformed value throws.
			m_distance = float.Parse(cfgglobalsetup.setpara, System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	private void SetImg(GameObject img, Vector3 pos)
	{
		// z is negative when the point is behind the camera, and x and y are then mirrored through
		// the screen centre.
		Vector3 screenPoint = m_camera.WorldToScreenPoint(pos);
		Vector3 heroPos = LPersistentData.localPlayer.position;
		if (screenPoint.x < ScreenTool.activeMinWidth || screenPoint.x > ScreenTool.activeMaxWidth
			|| screenPoint.y < ScreenTool.activeMinHeight || screenPoint.y > ScreenTool.activeMaxHeight)
		{
			// Outside the active area the icon always shows and is pinned to the border.
			if (!img.activeSelf)
			{
				img.SetActive(true);
			}
			SetImgPosition(img.transform, screenPoint);
		}
		else if (Vector3.Distance(heroPos, pos) > m_distance)
		{
			// Inside the active area an icon shows only for entities farther than m_distance from
			// the player; the z test picks which branch of SetImgPosition is used.
			if (!img.activeSelf)
			{
				img.SetActive(true);
			}
			if (screenPoint.z < 0)
			{
				SetImgPosition(img.transform, screenPoint);
			}
			else
			{
				SetImgPosition(img.transform, screenPoint, true);
			}
		}
		else
		{
			// Near and on screen: the icon is hidden.
			if (img.activeSelf)
			{
				img.SetActive(false);

			}
		}
	}

	/// <summary>
	/// 用怪物的坐标来让图标显示在指定圆弧上
	/// </summary>
	private void SetImgPosition(Transform img, Vector3 monsterPos, bool isInScreen = false)
	{
		Vector2 fromCenter = Vector2.zero;
		Vector3 imgPos = Vector2.zero;
		// For a point behind the camera the offset is negated to undo the projection's mirroring,
		// so the icon still points toward where the entity is.
		if (monsterPos.z >= 0)
		{
			fromCenter = new Vector2(monsterPos.x - ScreenTool.width / 2, monsterPos.y - ScreenTool.height / 2);
		}
		else
		{
			fromCenter = new Vector2(-(monsterPos.x - ScreenTool.width / 2), -(monsterPos.y - ScreenTool.height / 2));
		}
		// Angle in degrees between the direction and the positive x axis, 0 to 180; the sign of
		// fromCenter.y then decides upper or lower half.
		float angle = Mathf.Acos(Vector2.Dot(fromCenter.normalized, Vector2.right)) * 57.29578f;
		if (isInScreen)
		{
			if (fromCenter.x != 0)
			{
				if (fromCenter.y > 0)
				{
					// Scales the direction so it meets the right edge. Example: fromCenter (400,
					// 100) is about 14 degrees, below angle1, so with half sizes 930 and 510 the
					// icon goes to (930, 232.5).
					if (angle < angle1 && angle > 0)
					{
						imgPos = new Vector3(m_screenHalfWidth, (m_screenHalfWidth * fromCenter.y) / fromCenter.x);
					}
					else if (angle > angle1 && angle < angle2)
					{
						// Top edge: x is scaled so that y equals the half height.
						imgPos = new Vector3((m_screenHalfHeight * fromCenter.x) / fromCenter.y, m_screenHalfHeight);
					}
					else if (angle > angle2 && angle < 180)
					{
						imgPos = new Vector3(-m_screenHalfWidth, (-m_screenHalfWidth * fromCenter.y) / fromCenter.x);
					}
				}
				else if (fromCenter.y < 0)
				{
					// Lower half is turned into 180 to 360 to compare with angle3 and angle4.
					// Example: (-400, -100) gives 166, becomes 194, and lands on the left edge at
					// (-930, -232.5).
					angle = 360 - angle;
					if (angle > 180 && angle < angle3)
					{
						imgPos = new Vector3(-m_screenHalfWidth, (-m_screenHalfWidth * fromCenter.y) / fromCenter.x);
					}
					else if (angle > angle3 && angle < angle4)
					{
						// Bottom edge. Example: (100, -400) lands at (127.5, -510).
						imgPos = new Vector3((-m_screenHalfHeight * fromCenter.x) / fromCenter.y, -m_screenHalfHeight);
					}
					else if (angle > angle4 && angle < 360)
					{
						imgPos = new Vector3(m_screenHalfWidth, (m_screenHalfWidth * fromCenter.y) / fromCenter.x);
					}
				}
				else
				{
					// Exactly horizontal: midpoint of the left or right edge.
					imgPos = new Vector3(m_screenHalfWidth * (fromCenter.x > 0 ? 1 : -1), 0);
				}
			}
			else
			{
				// Exactly vertical: top centre of the border.
				imgPos = new Vector3(0, m_screenHalfHeight);
			}
			img.localPosition = imgPos * m_pixelSizeAdjustmen;
		}
		else
		{
			// Same edge selection and scaling as the in-screen branch.
			if (fromCenter.x != 0)
			{
				if (fromCenter.y > 0)
				{
					if (angle < angle1 && angle > 0)
					{
						imgPos = new Vector3(m_screenHalfWidth, (m_screenHalfWidth * fromCenter.y) / fromCenter.x);
					}
					else if (angle > angle1 && angle < angle2)
					{
						imgPos = new Vector3((m_screenHalfHeight * fromCenter.x) / fromCenter.y, m_screenHalfHeight);
					}
					else if (angle > angle2 && angle < 180)
					{
						imgPos = new Vector3(-m_screenHalfWidth, (-m_screenHalfWidth * fromCenter.y) / fromCenter.x);
					}
				}
				else if (fromCenter.y < 0)
				{
					angle = 360 - angle;
					if (angle > 180 && angle < angle3)
					{
						imgPos = new Vector3(-m_screenHalfWidth, (-m_screenHalfWidth * fromCenter.y) / fromCenter.x);
					}
					else if (angle > angle3 && angle < angle4)
					{
						imgPos = new Vector3((-m_screenHalfHeight * fromCenter.x) / fromCenter.y, -m_screenHalfHeight);
					}
					else if (angle > angle4 && angle < 360)
					{
						imgPos = new Vector3(m_screenHalfWidth, (m_screenHalfWidth * fromCenter.y) / fromCenter.x);
					}
				}
				else
				{
					imgPos = new Vector3(m_screenHalfWidth * (fromCenter.x > 0 ? 1 : -1), 0);
				}
			}
			else
			{
				imgPos = new Vector3(0, m_screenHalfHeight * fromCenter.y > 0 ? 1 : -1);
			}
			img.localPosition = imgPos * m_pixelSizeAdjustmen;
		}
	}


	/// <summary>
	/// Re-adding an entity whose code is already tracked keeps its icon object but rebinds the
	/// entity and retags it with the current stage. EntityImg is a struct, so the list element is
	/// replaced rather than edited, and the sprite is not set again.
	/// </summary>
	static private void CreateMonsterImg(UniScene.Entity monster)
	{
		for (int i = 0; i < m_imgList.Count; i++)
		{
			if (m_imgList[i].id == monster.code)
			{
				EntityImg imgObj = new EntityImg(monster.code, m_imgList[i].obj, monster, m_curSchedule);
				m_imgList[i] = imgObj;
				return;
			}
		}
		// A new icon is cloned from the template under the Offset transform, so it shares the
		// template's anchoring.
		GameObject img = UnityEngine.GameObject.Instantiate(m_imgTemplate.gameObject, m_offset) as GameObject;
		UISprite imgSprite = img.GetComponent<UISprite>();
		// Boss monsters, normal monsters and mission objects get their own head sprite; any other
		// entity type keeps the template sprite.
		if (monster is Monster)
		{
			Monster entity = monster as Monster;
			if (entity.m_monsterType == MonsterType.Boss)
			{
				UIResourPath.SetTragetHead(TargetDefine.Boss, imgSprite, null);//设置头像
			}
			else if (entity.m_monsterType == MonsterType.Normal)
			{
				UIResourPath.SetTragetHead(TargetDefine.Monster, imgSprite, null);//设置头像
			}
		}
		else if (monster is MissionObject)
		{
			UIResourPath.SetTragetHead(TargetDefine.Atcion, imgSprite, null);//设置头像
		}
		EntityImg item = new EntityImg(monster.code, img, monster, m_curSchedule);
		
		m_imgList.Add(item);
	}

	/// <summary>
	/// Destroys only the first icon with the entity's code; an entity not in the list is ignored.
	/// </summary>
	static private void DestroyMonsterImg(UniScene.Entity monster)
	{
		for (int i = 0; i < m_imgList.Count; i++)
		{
			if (m_imgList[i].id == monster.code)
			{
				m_imgList[i].obj.SetActive(false);
				UnityEngine.GameObject.Destroy(m_imgList[i].obj);
				m_imgList.Remove(m_imgList[i]);
				return;
			}
		}
	}

	/// <summary>
	/// Does nothing while the panel is not open, so entities added then are not recorded.
	/// </summary>
	public static void Add(UniScene.Entity monster)
	{
		CopyHintPanel panel = UIManager.Instance.FindUISceneByType<CopyHintPanel>(false);
		if (!panel)
		{
			return;
		}
		CreateMonsterImg(monster);
	}

	public static void Remove(UniScene.Entity monster)
	{
		CopyHintPanel panel = UIManager.Instance.FindUISceneByType<CopyHintPanel>(false);
		if (!panel)
		{
			return;
		}
		DestroyMonsterImg(monster);
	}

	/// <summary>
	/// 当前阶段
	/// </summary>
	static public void SetCurSchedule(int schedule)
	{
		//容错机制
		int needClear = schedule - 1;
		// When the stage index changes, every icon tagged with another stage is destroyed, walking
		// backwards so removals don't shift unvisited entries. Example: SetCurSchedule(3) keeps
		// only icons tagged 2.
		if (m_imgList.Count != 0 && m_curSchedule != needClear)
		{
			for (int i = m_imgList.Count - 1; i >= 0; i--)
			{
				if (m_imgList[i].scheduleId != needClear)
				{
					// A destroyed Unity object compares equal to null, so an icon already gone is
					// only dropped from the list.
					if (m_imgList[i].obj != null)
					{
						m_imgList[i].obj.SetActive(false);
						GameObject.Destroy(m_imgList[i].obj);
					}
					m_imgList.Remove(m_imgList[i]);
				}
			}
		}
		m_curSchedule = needClear;
		//SetCurSchedule 写死的坐标，认为为当前阶段目标坐标
		//Add 判断为当前阶段。
		SetCurSchedulePosition();

	}

	/// <summary>
	/// Looks up the map's scheduleConf row for the current stage index, takes its first value as a
	/// stage-init id, and reads that record's pathfinding pair as ground x and z. A missing record,
	/// a row index past the table, or fewer than two values leaves the previous positions in place.
	/// </summary>
	static private void SetCurSchedulePosition()
	{
		if (WorldState.activeScene != null)
		{
			Database.Cfgmapsetting mapsetting = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
			if (mapsetting != null)
			{
				int[][] scheduleConf = mapsetting.scheduleConf;
				if (scheduleConf != null && scheduleConf.GetLength(0) > m_curSchedule)
				{
					int[][] sConf = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId).scheduleConf;
					if (sConf == null)
						return;
					int scheduleInitId = sConf[m_curSchedule][0];
					if (Database.CfgcopymapScheduleInit.Get(scheduleInitId) == null)
						return;
					float[] pathInitPos = Database.CfgcopymapScheduleInit.Get(scheduleInitId).pathfinding;
					if (pathInitPos.Length < 2)
					{
						return;
					}
					// y is 0 because only the horizontal position is known. Example: (10, 20)
					// gives the extra spots (12, 22), (8, 22), (12, 18) and (8, 18).
					m_curSchedulePos[0] = new Vector3(pathInitPos[0], 0, pathInitPos[1]);
					m_curSchedulePos[1] = new Vector3(pathInitPos[0] + 2, 0, pathInitPos[1] + 2);
					m_curSchedulePos[2] = new Vector3(pathInitPos[0] - 2, 0, pathInitPos[1] + 2);
					m_curSchedulePos[3] = new Vector3(pathInitPos[0] + 2, 0, pathInitPos[1] - 2);
					m_curSchedulePos[4] = new Vector3(pathInitPos[0] - 2, 0, pathInitPos[1] - 2);
					// The same point becomes the target PathHintMgr draws its ground path toward.
					PathHintMgr.SetCurPosition(new Vector2(pathInitPos[0], pathInitPos[1]));
				}
			}
		}
	}

	#region role

	/// <summary>
	/// One tracked entity: its code as key, the entity, its icon object and the stage index it was
	/// added under.
	/// </summary>
	struct EntityImg
	{
		public UInt64 id;
		public UniScene.Entity monster;
		public GameObject obj;
		public int scheduleId;
		public EntityImg(UInt64 _id, GameObject _obj, UniScene.Entity _monster, int _scheduleId = 0)
		{
			id = _id;
			obj = _obj;
			monster = _monster;
			scheduleId = _scheduleId;
		}
	}

	#endregion			// role
}
