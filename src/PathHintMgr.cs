/*
 * Draws a trail of ground effect markers from the local player toward a target and removes them as
 * the player walks along it. The static API shares one marker list and a set of flags with the
 * component instance, whose Start sets m_isLoaded; before that and after OnDestroy, the
 * path-building and clearing calls do nothing. SetPathList builds a trail from a given path and
 * switches Update into tracking mode, where passed markers are dropped and the trail is cleared
 * near its end. Otherwise Update periodically asks the player for a new path to the target set by
 * SetCurPosition and rebuilds the trail through AutoSetPathList. Markers are hidden while a cinema
 * plays.
 */
using UnityEngine;
using PelnoTra;

public class PathHintMgr : MonoBehaviour
{
	/// <summary>
	/// Spacing between inserted markers along each path segment, and the distance at which a lone
	/// last marker counts as reached.
	/// </summary>
	static private float m_space = 5f;
	/// <summary>
	/// Paths shorter than this end to end get no markers, and a shown trail is cleared once the
	/// player is this close to its last marker; overridden by the copyMapGroundposition_range
	/// setting.
	/// </summary>
	static private float m_disCondition = 10f;
	/// <summary>
	/// True once SetPathList has started a trail; Update then tracks progress instead of refreshing
	/// the path.
	/// </summary>
	static private bool m_showPath = false;
	static private bool m_isLoaded = false;
	static private string m_vfxPath = "VFX/other/vfx_26_104";
	/// <summary>
	/// When set, the next SetPathList call only resets it and draws nothing.
	/// </summary>
	static public bool isPlayerOperation = false;
	/// <summary>
	/// Vector3.zero means no target, and Update does not refresh the path until SetCurPosition sets
	/// one.
	/// </summary>
	static private Vector3 m_curTargetPos = Vector3.zero;
	private Vector3 playerOldPos = Vector3.zero;
	/// <summary>
	/// Countdown to the next automatic path refresh; it is static, while m_refreshTime and
	/// playerOldPos belong to the instance.
	/// </summary>
	static private float time = 0f;
	private float m_refreshTime = 0f;
	/// <summary>
	/// Set by ClearPathList(true) to rebuild the path on the next Update without waiting for the
	/// countdown.
	/// </summary>
	static private bool forceShow = false;
    static private bool m_isCinemaPlaying = false;

	struct PathNode
	{
		public Vector2 pos;
		public VFXffect indicator;

		public PathNode(Vector2 _pos, VFXffect _indicator)
		{
			pos = _pos;
			indicator = _indicator;
		}
	}
	/// <summary>
	/// Markers in the order their loads complete; replaced with a new list whenever a trail is
	/// cleared or started, which pending load callbacks detect.
	/// </summary>
	static private System.Collections.Generic.List<PathNode> m_pathNodeList = new System.Collections.Generic.List<PathNode>();

	private void Awake()
	{
		m_isCinemaPlaying = false;
		// Unsubscribed in OnDestroy.
		CinemaManager.Instance.CinemaPlayEvent += Instance_CinemaPlayEvent;
	}

	void Start()
	{
		UniScene.VFXManager.Instance.PreloadPrefab(m_vfxPath, true, true);
		Database.Cfgglobalsetup cfgglobalsetup = Database.Cfgglobalsetup.Get("copyMapGroundposition_range");
		if (cfgglobalsetup != null && cfgglobalsetup.setpara != null)
		{
			m_disCondition = float.Parse(cfgglobalsetup.setpara, System.Globalization.CultureInfo.InvariantCulture);
		}
		int timeInterval = Database.Cfgglobalsetup.GetInt("guide_time");
		// guide_time is divided by 1000 to give the refresh interval.
		m_refreshTime = timeInterval / 1000;
		m_isLoaded = true;
		isPlayerOperation = false;	//确保自动寻路时手动关闭
	}

	void Update()
	{
		LocalPlayer player = LPersistentData.localPlayer;
		if (player.actionCmdController == null)
		{
			return;
		}
		if (m_showPath)
		{
			//鼠标控制走一段距离后停止时
			Vector2 curPos = player.position2d;
			//删除VFX
			if (m_pathNodeList.Count > 0 && Vector2.Distance(curPos, m_pathNodeList[m_pathNodeList.Count - 1].pos) < m_disCondition)
			{
				// Within m_disCondition of the last marker the whole trail is removed, which also
				// returns Update to automatic refreshing.
				ClearPathList(false);
			}
			else
			{
				if (m_pathNodeList.Count > 0)
				{
					// At most one passed marker is removed per frame.
					CheckNodePassed(curPos);
				}
			}
		}
		else
		{
			//自动寻路（玩家不正在操作时）
			if (m_curTargetPos != Vector3.zero && !player.IsAutoFightOn())
			{
				// Reached only with a target set and auto-fight off; a forced rebuild skips the
				// countdown.
				if (forceShow)
				{
					AutoSetPathList(GetNewPathList());
					forceShow = false;
					return;
				}
				time -= Time.deltaTime;
				if (time <= 0)
				{
					// When the countdown expires, the path is recomputed only if the player moved
					// more than 1 unit since the last recompute; playerOldPos starts at zero, so
					// the first check recomputes unless the player stands within 1 unit of the
					// origin.
					if (Vector3.Distance(player.position, playerOldPos) > 1)
					{
						AutoSetPathList(GetNewPathList());
						playerOldPos = player.position;
					}
					time = m_refreshTime;
				}
			}
		}
	}

	private void OnDestroy()
	{
		ClearPathList(false);
        CinemaManager.Instance.CinemaPlayEvent -= Instance_CinemaPlayEvent;
		m_isLoaded = false;
	}

	static public void SetPathList(System.Collections.Generic.List<Vector2> path)
	{
		// Needs a non-empty path. The current trail is cleared first, so even a suppressed or
		// too-short call removes what is shown.
		ClearPathList(false);
		if (!m_isLoaded)
			return;
		if (isPlayerOperation)
		{
			isPlayerOperation = false;
			return;
		}
		//如果路程太短则不要指引
		Vector2 startPos = path[0];
		Vector2 endPos = path[path.Count - 1];
		if (Vector2.Distance(startPos, endPos) < m_disCondition)
		{
			return;
		}
		m_pathNodeList = new System.Collections.Generic.List<PathNode>();

		#region 修正寻路点
		// Densifies the path: each segment gets points every m_space units from its start, plus
		// its end, skipping exact duplicates. Example: (0,0) to (12,0) with spacing 5 gives (0,0),
		// (5,0), (10,0), (12,0).
		System.Collections.Generic.List<Vector2> pointList = new System.Collections.Generic.List<Vector2>();
		for (int i = 1; i < path.Count; i++)
		{
			Vector2 startPoint = path[i - 1];
			if (!pointList.Contains(startPoint))
			{
				pointList.Add(startPoint);
			}
			Vector2 endPoint = path[i];
			Vector2 posPoint = (endPoint - startPoint).normalized;
			for (int j = 1; j <= Mathf.Floor(Vector2.Distance(startPoint, endPoint) / m_space); j++)
			{
				Vector2 vfxPoint = posPoint * j * m_space + startPoint;
				if (!pointList.Contains(vfxPoint))
				{
					pointList.Add(vfxPoint);
				}
			}
			if (!pointList.Contains(endPoint))
			{
				pointList.Add(endPoint);
			}
		}
		#endregion
		Quaternion lastRotation = Quaternion.identity;
		bool lastNode = false;
		for (int i = 0; i < pointList.Count; i++)
		{
			// Points are lifted onto the terrain; each marker faces the next point, and the last
			// one, having no next point, reuses lastRotation.
			Vector3 vfxPos = UniScene.BaseScene.GetTerrainPosition(pointList[i].x, pointList[i].y);
			Vector3 nextPos = UniScene.BaseScene.GetTerrainPosition(pointList[i].x, pointList[i].y);
			if (i < pointList.Count - 1)
			{
				nextPos = UniScene.BaseScene.GetTerrainPosition(pointList[i + 1].x, pointList[i + 1].y);
			} else
			{
				lastNode = true;
			}

			// The load callback may run later. lastRotation is captured by
			// reference, so the value the callback sees depends on when it runs, and list order
			// follows callback order.
			bool isLastNode = lastNode;
			System.Collections.Generic.List<PathNode> nodeList = m_pathNodeList;
			UniScene.VFXManager.Instance.LoadVFX<VFXffect>(m_vfxPath, false, (vfx, arrobj) =>
			{
				if (vfx != null)
				{
					if (nodeList != m_pathNodeList)
					{
						UniScene.VFXManager.Instance.Unload(vfx);
						return;
					}
					vfx.gameObject.layer = 18;
					vfx.transform.position = vfxPos;
					if (!isLastNode)
					{
						vfx.transform.LookAt(nextPos);
						lastRotation = vfx.transform.rotation;
					} else
					{
						vfx.transform.rotation = lastRotation;
					}
					// Markers loaded during a cinema start hidden; the node keeps the terrain x
					// and z as its position.
					vfx.gameObject.SetActive(!m_isCinemaPlaying);
					PathNode pathNode = new PathNode(new Vector2(vfxPos.x, vfxPos.z), vfx);
					m_pathNodeList.Add(pathNode);
				}
			});
		}
		// Only this entry point sets tracking mode; AutoSetPathList leaves m_showPath false, so
		// automatic trails are rebuilt by the countdown rather than pruned.
		m_showPath = true;
	}

	/// <summary>
	/// Unloads every marker back to front and stops tracking mode; with need set, Update rebuilds
	/// the path immediately.
	/// </summary>
	static public void ClearPathList(bool need = false)
	{
		if (!m_isLoaded)
			return;
		for (int i = m_pathNodeList.Count - 1; i >= 0; i--)
		{
			UniScene.VFXManager.Instance.Unload(m_pathNodeList[i].indicator);
			m_pathNodeList.RemoveAt(i);
		}
		// A new list, so markers of the cleared path that are still loading see it changed.
		m_pathNodeList = new System.Collections.Generic.List<PathNode>();
		m_showPath = false;
		if (need)
		{
			forceShow = true;
		}
	}

	/// <summary>
	/// Removes the marker at pathId, the first by default; an emptied list ends tracking mode.
	/// </summary>
	private void RemovePathNode(int pathId = 0)
	{
		UniScene.VFXManager.Instance.Unload(m_pathNodeList[pathId].indicator);
		m_pathNodeList.RemoveAt(pathId);
		if (m_pathNodeList.Count == 0)
		{
			m_showPath = false;
		}
	}

	private void CheckNodePassed(Vector2 curPos)
	{
		// With two or more markers, the first counts as passed when the directions from it and
		// from the second marker to the player are more than 90 degrees apart, so the player
		// stands roughly between them. Example: markers (0,0) and (5,0), player (2,0): directions
		// (1,0) and (-1,0), 180 degrees, so (0,0) goes; at (-2,0) both are (-1,0) and it stays. A
		// lone marker goes once within m_space.
		PathNode curNode = m_pathNodeList[0];
		if (m_pathNodeList.Count >= 2)
		{
			PathNode nextNode = m_pathNodeList[1];
			Vector2 konglongqiV1;
			Vector2 konglongqiV2;
			float konglongqiAngle;

			konglongqiV1 = (curPos - curNode.pos).normalized;
			konglongqiV2 = (curPos - nextNode.pos).normalized;
			konglongqiAngle = (Mathf.Acos(Vector2.Dot(konglongqiV1, konglongqiV2)) * 57.29578f);
			if (konglongqiAngle > 90)
			{
				RemovePathNode();
			}
		}
		else
		{
			if (Vector2.Distance(curPos, curNode.pos) < m_space)
			{
				RemovePathNode();
			}
		}
	}

	static public void SetCurPosition(Vector2 curPos)
	{
		// Stores the target on the terrain and clears the trail so the automatic branch builds one
		// toward it.
		m_curTargetPos = UniScene.BaseScene.GetTerrainPosition(curPos.x, curPos.y);
		ClearPathList(false);
	}

	private System.Collections.Generic.List<Vector2> GetNewPathList()
	{
		System.Collections.Generic.List<Vector2> pathList;
		Vector3 warningPos = m_curTargetPos;
		// The result is passed on unchecked; AutoSetPathList returns early on null or on fewer
		// than two points.
		LPersistentData.localPlayer.SearchPath(m_curTargetPos, 0, ref warningPos, out pathList);
		return pathList;
	}

	static public void AutoSetPathList(System.Collections.Generic.List<Vector2> path)
	{
		// Same marker building as SetPathList, but without the isPlayerOperation check and with
		// guards for a null or one-point path.
		ClearPathList(false);
		if (!m_isLoaded || path == null)
			return;
		if (path.Count < 2)//只有超大范围再寻路才有较长
			return;
		//如果路程太短则不要指引
		Vector2 startPos = path[0];
		Vector2 endPos = path[path.Count - 1];
		if (Vector2.Distance(startPos, endPos) < m_disCondition)
		{
			return;
		}
		m_pathNodeList = new System.Collections.Generic.List<PathNode>();

		#region 修正寻路点
		System.Collections.Generic.List<Vector2> pointList = new System.Collections.Generic.List<Vector2>();
		for (int i = 1; i < path.Count; i++)
		{
			Vector2 startPoint = path[i - 1];
			if (!pointList.Contains(startPoint))
			{
				pointList.Add(startPoint);
			}
			Vector2 endPoint = path[i];
			Vector2 posPoint = (endPoint - startPoint).normalized;
			for (int j = 1; j <= Mathf.Floor(Vector2.Distance(startPoint, endPoint) / m_space); j++)
			{
				Vector2 vfxPoint = posPoint * j * m_space + startPoint;
				if (!pointList.Contains(vfxPoint))
				{
					pointList.Add(vfxPoint);
				}
			}
			if (!pointList.Contains(endPoint))
			{
				pointList.Add(endPoint);
			}
		}
		#endregion
		Quaternion lastRotation = Quaternion.identity;
		bool lastNode = false;
		for (int i = 0; i < pointList.Count; i++)
		{
			Vector3 vfxPos = UniScene.BaseScene.GetTerrainPosition(pointList[i].x, pointList[i].y);
			Vector3 nextPos = UniScene.BaseScene.GetTerrainPosition(pointList[i].x, pointList[i].y);
			if (i < pointList.Count - 1)
			{
				nextPos = UniScene.BaseScene.GetTerrainPosition(pointList[i + 1].x, pointList[i + 1].y);
			} else
			{
				lastNode = true;
			}

			bool isLastNode = lastNode;
			System.Collections.Generic.List<PathNode> nodeList = m_pathNodeList;
			UniScene.VFXManager.Instance.LoadVFX<VFXffect>(m_vfxPath, false, (vfx, arrobj) =>
			{
				if (vfx != null)
				{
					if (nodeList != m_pathNodeList)
					{
						UniScene.VFXManager.Instance.Unload(vfx);
						return;
					}
					vfx.gameObject.layer = 18;
					vfx.transform.position = vfxPos;
					if (!isLastNode)
					{
						vfx.transform.LookAt(nextPos);
						lastRotation = vfx.transform.rotation;
					} else
					{
						vfx.transform.rotation = lastRotation;
					}
                    vfx.gameObject.SetActive(!m_isCinemaPlaying);
					PathNode pathNode = new PathNode(new Vector2(vfxPos.x, vfxPos.z), vfx);
					m_pathNodeList.Add(pathNode);
				}
			});
		}
	}

    private void SetPathVisable(bool isShow)
    {
        // Shows or hides every current marker at once.
        m_pathNodeList.ForEach(node =>
        {
            node.indicator.gameObject.SetActive(isShow);
        });
    }

    private void Instance_CinemaPlayEvent(int cinemaid, bool startOrOver)
    {
        // startOrOver is true when a cinema begins: markers hide and later loads start hidden;
        // false shows them again.
        m_isCinemaPlaying = startOrOver;
        SetPathVisable(!startOrOver);
    }
}
