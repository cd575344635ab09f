/*
 * Keeps the map scene's periodic bookkeeping. It ranks nearby non-local entities into
 * level-of-detail weights, keeps a per-entity cooldown list ordered by code, fades scene VFX
 * density by a smoothed frame rate, and watches whether the local player lingers in a dead zone.
 * ReflushSelfLODLevel runs at most every two seconds and passes its elapsed time to
 * UpdateEntityLODColddown. That method's swap-removal marks the list dirty, so the next lookup
 * re-sorts it before its binary search. Static helpers turn map configuration into task records
 * and NPC texture paths, and GetTexturesOfMap builds on FindTaskInSelectedScene.
 */
#region using

using UnityEngine;
using System;
using System.Collections.Generic;

using GameLogic;
using Common;
using Database;
using UniScene;
using Locale;
using GameLogic.GameStage;
using GameLogic.System;
using Network;
using Network.Messages;
using Database.Editor;

#endregion

namespace PelnoTra
{
    /// <summary>
    /// 游戏地图场景类
    /// </summary>
    public partial class Scene : BaseScene
    {
        /// <summary>
        /// Linked lists of the cache record classes declared below, one list per record kind.
        /// </summary>
        private LinkedList<CacheDeadMsg> m_deadCaches = new LinkedList<CacheDeadMsg>();
        private LinkedList<CacheDeadlyMsg> m_deadlyMsgCaches = new LinkedList<CacheDeadlyMsg>();
        private LinkedList<CachePetCheck> m_petCheckCaches = new LinkedList<CachePetCheck>();
        private Vector2 m_farDisPos = Vector2.zero;


        /// <summary>
        /// 缓存死亡消息筐
        /// </summary>
        public class CacheDeadMsg
        {
            public float m_timestamp = 0;
            public GS2U_Dead m_msg = null;
            public bool m_isSleep = false;
            bool m_fake = false;
            bool m_delete = false;
            /// <summary>
            /// The fake mark can only be set and never cleared, while the delete mark can be set
            /// here or changed either way through the deleted property.
            /// </summary>
            public void MarkFake()  {  m_fake = true;  }
            public void MakeDelete()  {  m_delete = true;  }
            public bool fake    {  get { return m_fake; }  }
            public bool deleted    {  get { return m_delete; }  set { m_delete = value; }  }
            public int m_lifeIndex = -1;
        };


        /// <summary>
        /// 缓存死亡连带消息
        /// </summary>
        public class CacheDeadlyMsg
        {
            /// <summary>
            /// Values for m_type, which says which kind of message the untyped m_msg field holds;
            /// the default is TYPE_ATTACK.
            /// </summary>
            public const byte TYPE_ATTACK = 0;
            public const byte TYPE_BUFF = 1;
            public float m_timestamp = 0;           // 时间戳
            public ulong m_deadCode = 0;            // 死亡entity code
            public object m_msg = null;             // 目标消息
            public byte m_type = TYPE_ATTACK;       // 类型
            bool m_delete = false;                  // 删除标记
            public void MakeDelete()  {  m_delete = true;  }
            public bool deleted    {  get { return m_delete; }  }
            public int m_lifeIndex = -1;
        };


        /// <summary>
        /// 缓存宠物主人检查
        /// </summary>
        public class CachePetCheck
        {
            public ulong m_petCode = 0;
            public float m_timestamp = 0;
            public Vector3 m_lasetPostion = Vector3.zero;
            public bool m_lastNoHostMark = false;
            public bool m_cacheMsgOnce = false;     // 缓存消息只进行一次
        };


        /// <summary>
        /// Re-sorts the cooldown list by code only when a removal has left it dirty, so the binary
        /// search in IsEntityLODColddowning stays valid without a sort on every call.
        /// </summary>
        void _EnsureEntityLODColddownSorted()
        {
            if (m_roleLODUpdateColddownInfoDirty)
            {
                m_roleLODUpdateColddownInfoDirty = false;
                m_roleLODUpdateColddownInfo.Sort();
            }
        }


        /// <summary>
        /// Cooldown entries, in code order whenever the dirty flag is false; the order comes from
        /// LODUpdateColddownInfo.CompareTo, which ignores time.
        /// </summary>
        List<LODUpdateColddownInfo> m_roleLODUpdateColddownInfo = new List<LODUpdateColddownInfo>();


        /// <summary>
        /// 更新主角LOD计算cd
        /// </summary>
        /// <param name="dt"></param>
        public void UpdateEntityLODColddown(float dt)
        {
            if (m_roleLODUpdateColddownInfo != null && m_roleLODUpdateColddownInfo.Count > 0)
            {
                // Swap-remove in place: an expired entry is overwritten by the entry at the end of
                // the live range and count shrinks, so all expired entries end up past count and
                // are cut by one RemoveRange.
                int count = m_roleLODUpdateColddownInfo.Count;
                for (int i = 0; i < count; ++i)
                {
                    LODUpdateColddownInfo info = m_roleLODUpdateColddownInfo[i];
                    // Expiry is checked before subtracting, so an entry that reaches zero is
                    // dropped on the next call: an entry at 2.0 with dt 2.0 is left at 0 by the
                    // first call and removed by the second.
                    if (info.time <= 0)
                    {
                        int removalIndex = count - 1;
                        if (i != removalIndex)
                        {
                            m_roleLODUpdateColddownInfo[i] = m_roleLODUpdateColddownInfo[removalIndex];
                        }

                        --count;
                    }
                    else
                    {
                        // Entries are structs, so the decremented copy has to be written back into
                        // the list.
                        m_roleLODUpdateColddownInfo[i] = new LODUpdateColddownInfo(info.code, info.time - dt);
                    }
                }

                int removeCount = m_roleLODUpdateColddownInfo.Count - count;
                if (removeCount > 0)
                {
                    m_roleLODUpdateColddownInfo.RemoveRange(count, removeCount);
                    // Swapping moves entries out of code order, so the list is marked for
                    // re-sorting.
                    m_roleLODUpdateColddownInfoDirty = true;
                }
            }

            _EnsureEntityLODColddownSorted();
        }


        /// <summary>
        /// Binary-searches the cooldown list after any pending sort; the probe's time is ignored
        /// because comparison uses only the code, so true means the entity still has a live
        /// cooldown entry.
        /// </summary>
        public bool IsEntityLODColddowning(ulong code)
        {
            _EnsureEntityLODColddownSorted();

            LODUpdateColddownInfo info = new LODUpdateColddownInfo(code);
            int searchRet = m_roleLODUpdateColddownInfo.BinarySearch(info);
            if (searchRet >= 0)
            {
                // isLODColddowning
                return true;
            }
            else
            {
                return false;
            }
        }
        

        /// <summary>
        /// Cooldown entry keyed by entity code; the one-argument constructor starts it at Colddown
        /// seconds.
        /// </summary>
        struct LODUpdateColddownInfo : IComparable<LODUpdateColddownInfo>
        {
            public const float Colddown = 2.0f;


            public float time;
            public ulong code;


            public LODUpdateColddownInfo(ulong c)
            {
                code = c;
                time = Colddown;
            }


            public LODUpdateColddownInfo(ulong c, float t)
            {
                code = c;
                time = t;
            }


            public int CompareTo(LODUpdateColddownInfo other)
            {
                return code.CompareTo(other.code);
            }
        }


        static bool _RefreshBuffVFX(Entity e)
        {
            if (e.skin != null)
            {
                Character character = e as Character;
            }

            return false;
        }


        /// <summary>
        /// 刷新自己LOD等级
        /// </summary>
        public void ReflushSelfLODLevel(bool force = false)
        {
            // Without force the work runs only when at least 2 seconds have passed since the last
            // run, and that elapsed time also drives the cooldown countdown.
            float currentTime = UnityEngine.Time.time;
            float elapsed = currentTime - _lastCheckTime;
            if (!force && elapsed < 2)
            {
                return;
            }

            _lastCheckTime = UnityEngine.Time.time;

            UpdateEntityLODColddown(elapsed);

            LocalPlayer lp = GetLocalPlayer();
            if (lp != null && 
                lp.props != null &&
                lp.props.hatelistProp != null &&
                lp.transform != null)
            {
                List<ulong> hateList = lp.props.hatelistProp;
                // The player's hate list is sorted in place so that the BinarySearch below can
                // test membership.
                hateList.Sort();

                Vector2 lpPos = lp.position2d;

                TeamManager team = TeamManager.Instance;
                try
                {
                    entities.ForEach((ulong code, Entity e) =>
                            {
                                if (!e.IsLocal())
                                {
                                    if (e.SelfLODUpdateEnabled())
                                    {
                                        // State bit 1 marks an entity on the local player's hate
                                        // list; bit 2 marks a teammate, or for a pet, a pet whose
                                        // host is a teammate.
                                        uint state = 0;

                                        if (hateList.BinarySearch(e.code) >= 0)
                                        {
                                            state |= 1;
                                        }

                                        Pet pet = e as Pet;
                                        if (pet != null)
                                        {
                                            if (team.IsTeamMate(pet.hostCode))
                                            {
                                                state |= 2;
                                            }
                                        }
                                        else
                                        {
                                            if (team.IsTeamMate(e.code))
                                            {
                                                state |= 2;
                                            }
                                        }

                                        uint weight = 0;

                                        float sqrDist = e.GetSqrDistance2d(ref lpPos);
                                        if (sqrDist < _lodRangeSq)
                                        {
                                            // Distance weight starts at 16 at the player and falls
                                            // by 2 per unit, clamped to 0..16: a squared distance
                                            // of 9 (distance 3) gives 16 - 6 = 10, and a distance
                                            // of 8 or more gives 0.
                                            float weight0 = 16 - MathLib.FastSqrt2(sqrDist) * 2;
                                            weight += (uint)Mathf.Clamp(weight0, 0, 16);
                                        }

                                        // State sits in bits 24 and up and distance in the low 24
                                        // bits, so any hate-listed or teammate entity outranks
                                        // every entity ranked by distance alone; a hate-listed
                                        // entity at distance 3 gives (1 << 24) | 10 = 16777226.
                                        e.lodWeight = ((state) << 24) | (weight & 0xffffff);

                                        // Entities with zero weight, meaning out of range with no
                                        // state bits, go into neither buffer.
                                        if (e.lodWeight > 0)
                                        {
                                            Pet epet = e as Pet;
                                            if (epet != null || (e as RemotePlayer) != null)
                                            {
                                                _sortingBuffer_rp.Add(e);
                                            }
                                            else
                                            {
                                                _sortingBuffer_nrp.Add(e);
                                            }
                                        }
                                    }
                                }
                            });


                    // 为了区分远程玩家+宠物分了两个队列
                    _sortingBuffer_rp.Sort((left, right) =>
                    {
                        // Descending order, highest lodWeight first.
                        return right.lodWeight.CompareTo(left.lodWeight);
                    });

                    // After the buffers are cleared, only the counts of remote players plus pets
                    // and of other entities remain from this pass.
                    m_curRPRoleCount = _sortingBuffer_rp.Count;

                    _sortingBuffer_nrp.Sort((left, right) =>
                                            {
                                                return right.lodWeight.CompareTo(left.lodWeight);
                                            });

                    m_curNRPRoleCount = _sortingBuffer_nrp.Count;
                }
                finally
                {
                    // Clearing in finally leaves the shared buffers empty for the next run even if
                    // the entity loop throws.
                    _sortingBuffer_rp.Clear();
                    _sortingBuffer_nrp.Clear();
                }
            }
        }


        float m_beginVFXLODDensity = 1f;
        float m_endVFXLODDensity = 1f;
        float m_smoothedFPS = 30;


        /// <summary>
        /// Either continues a running density fade or starts a new one: toward 0.5 when the
        /// smoothed frame rate is below MinVFXLODDownTriggerFPS, or toward 1 when it reaches
        /// MaxVFXLODUpTriggerFPS.
        /// </summary>
        void ReflushVFXLODLevel()
        {
            // With no VFX root nothing updates, the smoothed rate included; otherwise the rate
            // smooths as 0.7 old plus 0.3 new, so 30 with a reading of 20 becomes 27.
            if(null == m_sceneVFXRoot)
                return;

            // 平滑fps
            m_smoothedFPS = 0.7f * m_smoothedFPS + 0.3f * FPSCounter.fps;

            if (m_curVFXLODFadeTime > 0f)
            {
                // Progress runs from 0 at the start of the fade to 1 at its end, clamped in case
                // the remaining time overshoots.
                float percent = Mathf.Clamp01(1f - m_curVFXLODFadeTime / m_curVFXLODFadeTotalTime);

                float curDensity = GetSceneVFXDensity();
                float lodDensity = Mathf.Lerp(m_beginVFXLODDensity, m_endVFXLODDensity, percent);

                // Density is applied only once it has moved at least 0.1 from the current value,
                // which limits how often it is set during a fade.
                if (Mathf.Abs(lodDensity - curDensity) >= 0.1f)
                {
                    SetSceneVFXDensity(lodDensity);
                }

                m_curVFXLODFadeTime -= Time.deltaTime;

                if (m_curVFXLODFadeTime <= 0f)
                {
                    // The fade ends by snapping to the exact target, since the 0.1 step can leave
                    // the density short of it.
                    SetSceneVFXDensity(m_endVFXLODDensity);
                    m_curVFXLODFadeTime = 0f;
                }
            }
            else
            {
                float dt = (Time.time - m_lastVFXLODFadeTime);

                // A new fade can start only when more than 5 seconds have passed since the
                // previous one began; between the two thresholds nothing changes.
                if(dt > 5f)
                {
                    bool needFadeOut = false;

                    if(m_smoothedFPS < MinVFXLODDownTriggerFPS)
                    {
                        needFadeOut = true;
                        m_endVFXLODDensity = 0.5f;
                    }
                    else if(m_smoothedFPS >= MaxVFXLODUpTriggerFPS)
                    {
                        needFadeOut = true;
                        m_endVFXLODDensity = 1f;
                    }

                    if(needFadeOut)
                    {
                        m_beginVFXLODDensity = GetSceneVFXDensity();
                        m_lastVFXLODFadeTime = Time.time;
                        // A fade lasts 4 seconds per unit of density change, so going from 1 to
                        // 0.5 takes 2 seconds; if the density already equals the target, the
                        // length is 0, no fade runs and only the 5-second wait restarts.
                        m_curVFXLODFadeTime = Mathf.Abs(m_beginVFXLODDensity - m_endVFXLODDensity) * 4f;
                        m_curVFXLODFadeTotalTime = m_curVFXLODFadeTime;
                    }
                }
            }
        }


        /// <summary>
        /// Navigation cell the local player was in at the last dead-zone check; -1 forces the
        /// countdown to restart.
        /// </summary>
        int m_lastDeadZoneCheckCell = -1;


        /// <summary>
        /// Runs once per second of frame time. The player must stay in the same navigation cell
        /// while the timer counts 3, 2, 1 and reaches 0 before the dead-zone test runs. Nothing
        /// runs while a shown prompt has set m_deadZoneCheckTriggered.
        /// </summary>
        private void DeadZoneCheck()
        {
            if (m_deadZoneCheckTriggered)
            {
                return;
            }

            if (m_lastDeadZoneCheckTime <= 0)
            {
                m_lastDeadZoneCheckTime = 1f;
                Navigator nav = navigator;
                LocalPlayer player = GetLocalPlayer();
                if (nav != null && player != null)
                {
                    int cellIndex = nav.GetCellIndex(player.position2d);
                    // Exceptions raised inside the check are caught and discarded here, so they do
                    // not leave DeadZoneCheck.
                    try
                    {
                        // Entering a different cell restarts the countdown at 3 and skips this
                        // check.
                        if (m_lastDeadZoneCheckCell != cellIndex)
                        {
                            m_deadZoneCheckTimer = 3f;
                            m_lastDeadZoneCheckCell = cellIndex;
                            return;
                        }

                        // Setting -1 stops further tests in this cell until the player moves to
                        // another cell or a reset puts the cell back to -1.
                        if (m_deadZoneCheckTimer == 0f)
                        {
                            m_deadZoneCheckTimer = -1f;
                            if (player.IsDeadOrSleep() == false)
                            {
                                if (player.IsInDeadZone() == true)
                                {
                                    // With auto fight on, the escape is requested at once and
                                    // resetting the cell restarts the countdown; a player mounted
                                    // as a passenger gets no prompt.
                                    if (player.IsAutoFightOn())
                                    {
                                        player.QueryEscapeFromDeadZone();
                                        m_deadZoneCheckTriggered = false;
	                                    m_lastDeadZoneCheckCell = -1;
                                    }
                                    else if (player.mountedAsPassenger == false)
                                    {
                                        // The trigger flag is set in finally so checks stay paused
                                        // while the prompt is up; either button clears the flag
                                        // and resets the cell.
                                        try
                                        {
                                            ButtonInformation bi = new ButtonInformation();
                                            bi.buttonName = TextManager.Instance.GetText(TextDef.map_escape_from_deadzone);
                                            bi.buttonDelegate = delegate(GameObject go)
                                            {
                                                player.QueryEscapeFromDeadZone();
                                                m_deadZoneCheckTriggered = false;
                                                m_lastDeadZoneCheckCell = -1;
                                            };
                                            ButtonInformation bi2 = new ButtonInformation();
                                            bi2.buttonName = TextManager.Instance.GetTextCancel();
                                            bi2.buttonDelegate = delegate(GameObject go)
                                            {
                                                m_deadZoneCheckTriggered = false;
                                                m_lastDeadZoneCheckCell = -1;
                                            };

                                            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, TextManager.Instance.GetText(TextDef.map_invalid_player_position), bi, bi2, 0, MsgPriority.Highest, true, true);
                                        }
                                        finally
                                        {
                                            m_deadZoneCheckTriggered = true;
                                        }
                                    }
                                }
                            }
                        }
                        else if(m_deadZoneCheckTimer > 0)
                        {
                            --m_deadZoneCheckTimer;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                // Counts down the one-second interval between checks.
                m_lastDeadZoneCheckTime -= Time.deltaTime;
            }
        }


        /// <summary>
        /// Collects distinct NPC show picture ids from every task of the map, second show types
        /// before first, as asset paths under Assets/Resources; returns null when the map has no
        /// setting and an empty list when it has no tasks.
        /// </summary>
        public static List<string> GetTexturesOfMap(int mapId)
        {
            Cfgmapsetting mapSetting = Cfgmapsetting.Get(mapId);
            if (mapSetting != null)
            {
                List<Cfgmapsetting> settingList = new List<Cfgmapsetting>();
                settingList.Add(mapSetting);
                Dictionary<int, TaskItem> dictionary = FindTaskInSelectedScene(settingList);
                List<string> strList = new List<string>();
                List<int> picList = new List<int>();
                foreach (TaskItem item in dictionary.Values)
                {
                    if (item.showTwos.Count != 0)
                    {
                        for (int i = 0; i < item.showTwos.Count; ++i)
                        {
                            // picList is shared by both loops, so an id found in either show list
                            // is added only once.
                            if (!picList.Contains(item.showTwos[i]))
                            {
                                picList.Add(item.showTwos[i]);
                                strList.Add(StringUtils.CombineString(
                                    "Assets/Resources/Textures/Image_npc/NpcShow_",
                                    item.showTwos[i].ToString()
                                    ));
                            }
                        }
                    }
                    if (item.showOnes.Count != 0)
                    {
                        for (int i = 0; i < item.showOnes.Count; ++i)
                        {
                            if (!picList.Contains(item.showOnes[i]))
                            {
                                picList.Add(item.showOnes[i]);
                                strList.Add(StringUtils.CombineString(
                                    "Assets/Resources/Textures/Image_npc/NpcShow_",
                                    item.showOnes[i].ToString()
                                    ));
                            }
                        }
                    }
                }

                return strList;
            }

            return null;
        }


        /// <summary>
        /// Builds Resources-relative paths, without the Assets/Resources prefix that
        /// GetTexturesOfMap uses, for the head picture of each distinct NPC placed on the map.
        /// </summary>
        public static List<string> GetAllNpcTextureOfMap(int mapId)
        {
            Cfgmapsetting mapInfo = Cfgmapsetting.Get(mapId);
            List<string> strList = null;
            List<int> picList = null;
            if (mapInfo != null )
            {
                // 我也不知道为什么判null, 也是醉了
                if(WorldState.activeScene == null)
                {
                    return null;
                }

                MapElement.MapInfoData.MapBody body = WorldState.activeScene.GetMapBody(mapId);
                if (body != null)
                {
                    List<MapElement.NpcStubData> npcList = body.mapNpcStubs;
                    // The lists are created only when the map has NPCs, so a map body with no NPCs
                    // returns null rather than an empty list.
                    if (npcList != null && npcList.Count > 0)
                    {
                        strList = new List<string>();

                        picList = new List<int>();
                    }

                    for (int i = 0; npcList != null && i < npcList.Count; ++i)
                    {
                        Cfgnpc npc = Cfgnpc.Get(npcList[i].m_id);
                        // Unknown NPC ids are skipped, and picList is only read when npc is
                        // non-null.
                        if (npc != null && !picList.Contains(npc.npc_head))
                        {
                            picList.Add(npc.npc_head);
                            strList.Add(StringUtils.CombineString(
                                    "Textures/Image_npc/NpcShow_", 
                                    npc.npc_head.ToString()
                                    ));
                        }
                    }

                    return strList;
                }
            }

            return null;
        }


        /// <summary>
        /// Single-setting overload; a null setting gives null.
        /// </summary>
        public static Dictionary<int, TaskItem> FindTaskInSelectedScene(Cfgmapsetting item)
        {
            if (item == null)
            {
                return null;
            }
            return FindTaskInSelectedScene(new List<Cfgmapsetting> { item });
        }


        /// <summary>
        /// Wraps every task registered for each given map in a TaskItem keyed by task id; an empty
        /// list returns null because the dictionary is only created when there are items.
        /// </summary>
        public static Dictionary<int, TaskItem> FindTaskInSelectedScene(List<Cfgmapsetting> items)
        {
            if (items == null)
            {
                return null;
            }
            
            Dictionary<int, TaskItem> allDic = null;
            List<Cfgtask_new> alltaskList = null;

            //属于该地图的任务
            if (items != null && items.Count > 0)
            {
                allDic = new Dictionary<int, TaskItem>();
                alltaskList = new List<Cfgtask_new>();
                
                for (int i = 0; i < items.Count; i++ )
                {
                    Cfgmapsetting item = items[i];
                    List<int> taskIdList = Cfgtask_new.GetTasksByMapId(item.id);
                    if (taskIdList != null)
                    {
                        for (int taskIndex = 0; taskIndex < taskIdList.Count; taskIndex++)
                        {
                            Cfgtask_new taskItem = Cfgtask_new.Get(taskIdList[taskIndex]);
                            if (taskItem != null)
                            {
                                alltaskList.Add(taskItem);
                            }
                        }
                    }
                }
            }

            //所有任务
            for (int i = 0; alltaskList != null && i < alltaskList.Count; ++i)
            {
                List<int> showOneList = new List<int>();
                List<int> showTwoList = new List<int>();
                // Each show list gets at most one entry, and none when the type is ShowType.None.
                if (alltaskList[i].show_type1 != (int)Cfgtask_new.ShowType.None)
                {
                    showOneList.Add(alltaskList[i].show_type1);
                }
                if (alltaskList[i].show_type2 != (int)Cfgtask_new.ShowType.None)
                {
                    showTwoList.Add(alltaskList[i].show_type2);
                }
                // Dictionary.Add throws ArgumentException if the same task id is collected twice,
                // for example when two of the given maps list the same task.
                allDic.Add(alltaskList[i].id, new TaskItem(
                    alltaskList[i],
                    showOneList,
                    showTwoList
                    ));
            }

            return allDic;
        }


        #region 初始化玩家信息

        /// <summary>
        /// Grounds the local player at the named way point and turns it toward one unit along the
        /// node's forward, else toward the camera, else toward node.pos plus (1,1,1); an empty name
        /// or an unknown way point does nothing.
        /// </summary>
        public void InitPlayerPose(string wayPointName)
        {
            if (!string.IsNullOrEmpty(wayPointName) )
            {
                MapElement.WayPointNode node = FindWayPointByName(wayPointName);
                if (node != null)
                {
                    LocalPlayer player = GetLocalPlayer();
                    if (player != null)
                    {
                        player.RayCastToGround(node.pos);

                        Vector3 pos;

                        if (node.forward != Vector3.zero)
                        {
                            pos = node.pos + node.forward;
                        }
                        else if (camera != null)
                        {
                            pos = camera.transform.position;
                        }
                        else
                        {
                            pos = node.pos + Vector3.one;
                        }

                        player.LookAtPosition(pos, false);
                    }
                }
            }
        }

        #endregion


        private EntityDisapearMsgCache m_defferRemoveCache = new EntityDisapearMsgCache();


        #region 播放过场动画

        /// <summary>
        /// Coroutine: the first yield defers the rest to the next step. It then tells the server
        /// the plot dialogue ended, grounds the player at (x, z) when more than 2 units away
        /// (squared distance over 4), and points the camera at the player again.
        /// </summary>
        public IEnumerator<object> PlayCGPlotDialogue(float x, float z)
        {
            yield return true;

            U2GS_PlotDialogueEnd endReq = new U2GS_PlotDialogueEnd();

            Networker.Instance.SendMessage(endReq);

            LocalPlayer player = GetLocalPlayer();

            if (player != null && player.transform != null)
            {
                Vector2 pt = new Vector2(x, z);

                Vector2 diff = player.position2d - pt;
                if (diff.sqrMagnitude > 4)
                {
                    player.RayCastToGroundXOZ(new Vector2(x, z));
                }

                SetCameraTarget(GetLocalPlayer());
            }
        }

        #endregion
    }


    /// <summary>
    /// Pairs a task with the picture ids taken from its first and second show types.
    /// </summary>
    public class TaskItem
    {
        public Cfgtask_new task;
        public List<int> showOnes;
        public List<int> showTwos;

        public TaskItem(Cfgtask_new task, List<int> showOnes, List<int> showTwos)
        {
            this.task = task;
            this.showOnes = showOnes;
            this.showTwos = showTwos;
        }
    }
}
