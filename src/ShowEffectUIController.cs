/*
 * Queues effects for task and chapter completion, level up and force change, and plays them one at
 * a time from a per-frame Update, spacing them by each entry's wait time. Callers enqueue
 * ShowEffectNeedInfo entries, Update takes the head once the time gate passes, and ShowEffect
 * removes and plays it. Ids of spawned VFX are kept so they can be unloaded when the loading panel
 * opens, while QuitGame and Init switch the queue off and on again.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UniScene;
using Common;
using ResoureManage;
using PelnoTra;

/// <summary>
/// Describes one queued effect; which fields are used depends on type, and m_waitTime sets the
/// delay before the following entry may play.
/// </summary>
public class ShowEffectNeedInfo
{
    public ShowType type;
    public Goods.EquipInfo equipInfo;
    public ShowOneModel m_model;
    public Vector3 m_pos;
    public PelnoTra.Character character;
    public RolebaseAttribute bute;
    public ulong value;
    public Action onBegin;
    public Action onEnd;
    public float m_waitTime = 0.5f;
}
public class ShowEffectUIController
{
    private static ShowEffectUIController _instance;
    public static ShowEffectUIController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ShowEffectUIController();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The lazily created singleton subscribes once, so opening the loading panel unloads any
    /// effects still tracked in m_lstEffectIds.
    /// </summary>
    private ShowEffectUIController()
    {
        Game.Sig.scene.slot_OpenLoadingPanel += this.StopPlayEffect;
    }

    private float m_initTime=0f;
    private LinkedList<ShowEffectNeedInfo> m_showTypeList = new LinkedList<ShowEffectNeedInfo>();
    private ShowEffectNeedInfo m_ShowEffectNeedInfo = null;
    private List<UInt32> m_lstEffectIds = new List<uint>();
    private bool m_ShowNextEffectTime = false;//在播完特效之后，是否要等一段时间才播放下一条特效
    private bool isQuitGame = false;
    private float m_waitTime = 0.5f;
    public void AddShowType(ShowEffectNeedInfo type)
    { 
        // After QuitGame, entries added here are dropped until Init runs; AddShowFisrt below has
        // no such check.
        if (isQuitGame)
        {
            return;
        }
        m_showTypeList.AddLast(type);
    }
    public void AddShowFisrt(ShowEffectNeedInfo type)
    {
        m_showTypeList.AddFirst(type);
    }
    public LinkedList<ShowEffectNeedInfo> GetShowEffectList()
    {
        return m_showTypeList;
    }
    public void QuitGame()
    {
        m_showTypeList.Clear();
        m_ShowEffectNeedInfo = null;
        isQuitGame = true;
    }

	public void Init()
	{
        isQuitGame = false;
		m_ShowNextEffectTime = false;
	}
    
    public void ShowEffect()
    {
        var tmpType = m_ShowEffectNeedInfo;
        if (m_ShowEffectNeedInfo == null||isQuitGame)
        {
            return;
        }
        // This relies on Update having just copied the list head into m_ShowEffectNeedInfo, so
        // removing the first node removes that same entry.
        m_showTypeList.RemoveFirst();        
        UInt32 iID=0;
        switch (m_ShowEffectNeedInfo.type)
        {
            case ShowType.TaskCompleted:
                //任务完成
                iID=Singleton<VFXManager>.Instance.PlayAt("eternal/g_4", tmpType.m_pos);
                m_lstEffectIds.Add(iID);
                EventSound.play(EventSound.TEvent.MissionFinish);
                break;
            case ShowType.LevelUp:
                UniScene.VFX.VFXHelper.PlayEntitySlotVFX(tmpType.character, "other/vfx_26_5", SlotTool.Slot.ROOT, out iID, bind: true);                
                m_lstEffectIds.Add(iID);
                break;
            case ShowType.ChapterCompleted:
                //阶段完成
                EventSound.play(EventSound.TEvent.PhaseFinish);
                // Chapter completion plays at the origin on the top UI layer rather than at a
                // world position.
                iID=Singleton<VFXManager>.Instance.PlayAt("eternal/g_8", new Vector3(0, 0, 0),LayerUtils.UITop);
                m_lstEffectIds.Add(iID);
                break;
            // ForceChange plays nothing itself and records no effect id; it shows only if the
            // panel is already open, and otherwise the entry is consumed without display.
            case ShowType.ForceChange:
                var panel = UIManager.Instance.FindUISceneByType<ForceChangePanel>(false);
                if (null != panel)
                {
                    panel.PlayForceChange(tmpType.character, tmpType.bute, tmpType.value);
                }
                break;
            default:
                break;
        }
        // Clearing the flag lets the next Update take a new head once the time gate opens again.
        m_ShowNextEffectTime = false;
    }

	public void Update(float time)
	{    
        // Example: an entry with wait 0.5 taken at time 10 plays at once and sets m_initTime to
        // 10.5, so the next entry waits until time exceeds 10.5.
        if (m_showTypeList.Count>0&&m_initTime<time)
        {
            if (!m_ShowNextEffectTime)
            {
                m_ShowNextEffectTime = true;
                m_ShowEffectNeedInfo = m_showTypeList.First.Value;
                m_waitTime = m_ShowEffectNeedInfo.m_waitTime;
                m_initTime = time + m_waitTime;
            }
            ShowEffect();
        }
	}

    void StopPlayEffect()
    {
        // Unloads every tracked VFX id, then forgets them so they are not unloaded twice.
        for( int i = 0; i < m_lstEffectIds.Count; ++i )
        {
            Singleton<VFXManager>.Instance.Unload(m_lstEffectIds[i]);
        }
        m_lstEffectIds.Clear();
    }
}
