/*
 * Keeps copy-map state that comes from the server or from level-ups, as a singleton. Initialize
 * registers handlers for four messages and builds the vitality purchase cost table; Uninitialize
 * disposes the registration. The time-left message sets leftTimes and beginCountDown and pushes a
 * countdown to MainPanel. The devil copy star messages fill a list read by GetInstanceGroupStar,
 * and the rank message opens DevilRankPanel. CheckOpenCopy records copies unlocked between two
 * levels, UpdateRedPoint reports whether any are stored, and ClearData empties both collections.
 */
using System.Collections.Generic;
using Network.Messages;
using Network;
using Common;
using PelnoTra;
using Database;
using Locale;
using GameLogic;
using UnityEngine;

public class CopyManager : Singleton<CopyManager>
{
    private NetMessageReg m_msgReg = null;
    public float leftTimes = 0f;
    public bool beginCountDown = false;
    public Dictionary<int, List<Copy.CopyData>> newOpenCopys = new Dictionary<int, List<Copy.CopyData>>();
    /// <summary>
    /// Each value is passed to Copy.difficultys in CheckOpenCopy and used as the key for the copies
    /// found under it.
    /// </summary>
    private int[] param = new int[] { 9, -1 };

    public override void Initialize()
    {
        m_msgReg = new NetMessageReg
            (
                NetMessageReg.Bind<GS2U_CopyMapLeftTime>(OnNetMessage),
                NetMessageReg.Bind<GS2U_DevilCopyMapStarList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_UpdateDevilCopyMapStar>(OnNetMessage),
                NetMessageReg.Bind<GS2U_DevilCopyMapRankList>(OnNetMessage)       
            );

        InitBuyVitCostMap();
    }

    public Dictionary<int, int> buyVitCostMap = new Dictionary<int, int>();
    void InitBuyVitCostMap()
    {
        buyVitCostMap.Clear();
        // Each row maps a purchase count (first value) to a cost (second value); Dictionary.Add
        // throws if two rows share a first value.
        int[][] cost = Cfgglobalsetup.GetIntArray_2d("action_buy");
        for (int i = 0; i < cost.Length; i++)
        {
            buyVitCostMap.Add(cost[i][0], cost[i][1]);
        }
    }

    /// <summary>
    /// 获取指定次数使用的钻石数
    /// </summary>
    public int GetBuyVitCostByTimes(int times)
    {
        // Keeps the last key not above times met while enumerating. With rows in ascending order
        // it picks the tier at or below times: rows {1,10},{5,20} give 10 for times 3 and 20 for
        // times 7. With no such key, max stays 0, and 0 is returned unless a row has key 0.
        int max = 0;
        foreach (KeyValuePair<int, int> value in buyVitCostMap)
        {
            if (value.Key <= times)
            {
                max = value.Key;
            }
        }
        if (buyVitCostMap.ContainsKey(max))
        {
            return buyVitCostMap[max];
        }
        return 0;
    }

    /// <summary>
    /// 购买体力时增加的体力值
    /// </summary>
    public int VitDelta()
    {
        return Cfgglobalsetup.GetInt("action_point_buy");
    }

    void OnNetMessage(GS2U_CopyMapLeftTime msg)
    {
        // Converts milliseconds to seconds.
        leftTimes = msg.m_leftTimeMs / 1000f;
        Cfgmapsetting mapInfo = Cfgmapsetting.Get((int)msg.m_mapID);

        // No countdown for unknown maps or for maps whose all_time is 86400.
        if(mapInfo != null && mapInfo.all_time != 86400)
        {
            beginCountDown = true;
        }
        else
        {
            beginCountDown = false;
        }

        // For a positive time, MainPanel, if open, shows the formatted time.
        if (beginCountDown && leftTimes > 0)
        {
            if (leftTimes < 0)
            {
                leftTimes = 0;
                beginCountDown = false;
                MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>();
                if (mainPanel)
                {
                    mainPanel.SetMainPanelCountDown(false, "", 0, true);
                }
            }
            else
            {
                MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>();
                if (mainPanel)
                {
                    mainPanel.SetMainPanelCountDown(true, WeaponMaterialManager.Instance.TransTimeFormat((uint)leftTimes), (uint)leftTimes, true);
                }
            }
        }
    }

    public void UnInitialize()
    {
    }

    public override void Uninitialize()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    public void ClearData()
    {
        newOpenCopys.Clear();
        m_challengeDevilCopyMapStar.Clear();
    }

    public void CheckOpenCopy(int oldLv,int newLv)
    {
        // While the copy menu is inactive, nothing is recorded and earlier entries are dropped.
        if( !MainMenuPanel.IsMenuActive(TMenuType.Copy) )
        {
            if(newOpenCopys.Count>0)
            {
                newOpenCopys.Clear();
            }
            return;
        }
        Dictionary<int, List<Copy.CopyData>> copys = new Dictionary<int, List<Copy.CopyData>>(); ;
        List<Copy.CopyData> cds = new List<Copy.CopyData>();
        for (int i = 0; i < param.Length; i++)
        {
            copys = Copy.difficultys(param[i]);
            if (copys != null)
            {
                foreach (KeyValuePair<int, List<Copy.CopyData>> keyValue in copys)
                {
                    cds = keyValue.Value;

                    for (int j = 0; j < cds.Count; j++)
                    {
                        Copy.CopyData cd = cds[j];

                        // Takes copies whose entry level is in (oldLv, newLv]: going from 30 to
                        // 32, levels 31 and 32 qualify and 30 does not. Entries pile up across
                        // calls until ClearData or an inactive menu clears them.
                        if (cd.m_map.playerEnter_MinLevel > oldLv && cd.m_map.playerEnter_MinLevel <= newLv)
                        {
                            if (!newOpenCopys.ContainsKey(param[i]))
                            {
                                List<Copy.CopyData> list = new List<Copy.CopyData>();
                                list.Add(cd);
                                newOpenCopys.Add(param[i], list);
                            }
                            else
                            {
                                newOpenCopys[param[i]].Add(cd);
                            }
                        }
                    }
                }
            }
        }
    }

    public bool UpdateRedPoint()
    {
        return newOpenCopys.Count > 0;
    }

    private List<DevilCopyMapStarInfo> m_challengeDevilCopyMapStar = new List<DevilCopyMapStarInfo>();
    void OnNetMessage(GS2U_DevilCopyMapStarList msg)
    {
        if (msg != null && msg.m_starList != null)
        {
            // Replaces the whole list.
            m_challengeDevilCopyMapStar = msg.m_starList;
        }
    }

    void OnNetMessage(GS2U_UpdateDevilCopyMapStar msg)
    {
        if (msg == null || msg.m_starInfo == null)
        {
            return;
        }

        // Updates every entry of the same group; a group not yet listed is not added.
        for (int i = 0; i < m_challengeDevilCopyMapStar.Count; i++)
        {
            if (m_challengeDevilCopyMapStar[i].m_instanceGroup == msg.m_starInfo.m_instanceGroup)
                m_challengeDevilCopyMapStar[i].m_star = msg.m_starInfo.m_star;
        }
    }

    public int GetInstanceGroupStar(int instanceGroup)
    {
        // Group 0 always reads as 0 stars; otherwise the first matching entry wins, and 0 is
        // returned if none matches.
        if (instanceGroup == 0)
        {
            return 0;
        }

        for (int i = 0; i < m_challengeDevilCopyMapStar.Count; i++)
        {
            if (m_challengeDevilCopyMapStar[i].m_instanceGroup == instanceGroup)
                return m_challengeDevilCopyMapStar[i].m_star;
        }
        return 0;
    }

    /// <summary>
    /// 服务器广播排行榜
    /// </summary>
    void OnNetMessage(GS2U_DevilCopyMapRankList msg)
    {
        // The mask is removed even when the message is then ignored.
        PanelTool.UN_MaskPanel();

        if (msg == null || msg.m_instanceGroup == 0)
        {
            return;
        }     

        CopyPanel copyPanel = UIManager.Instance.FindUISceneByType<CopyPanel>();
        // The rank panel opens only while a CopyPanel is open.
        if(copyPanel != null)
        {
            DevilRankPanel.Open(msg);
        }
    }
}
