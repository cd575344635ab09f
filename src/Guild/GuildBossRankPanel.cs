/*
 * Shows the guild boss damage ranking, the current buff level and the player's own rank, and opens
 * the buff purchase panel when the right-hand sprite is clicked. Open only creates the panel; the
 * two Updateinfo overloads fill it from server messages, and list rows are reused across updates.
 */
using System;
using Network.Messages;
using UnityEngine;
using Cfm.UI;
using Database;
using Daily;
using Guild;
using Locale;
using UnityEngine.Events;
using GW;
using Network;
using Common;

namespace Guild
{
public class GuildBossRankPanel : UIScene
{
    public static int CurBuffIndex = 0;
    private GameObject rankprefab;
    private Transform RankList;
    private Transform MyRank;

    private UIArrayTexture Bufflevel;
    /// <summary>
    /// Returns the panel found by the UI manager, otherwise loads it from the prefab path.
    /// </summary>
    public static GuildBossRankPanel Open()
    {
        GuildBossRankPanel panel = UIManager.Instance.FindUISceneByType<GuildBossRankPanel>(false);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<GuildBossRankPanel>("UI/Panel/GuildBoss/GuildBossRankPanel");
        }
        return panel;
    }





    protected override void OnUIResLoaded()
    {
         rankprefab = rootTransform.FindChild("Offset/Left/tmp").gameObject;
         RankList = rootTransform.FindChild("Offset/Left/list");
         MyRank = rootTransform.FindChild("Offset/Left/player");

        Bufflevel = rootTransform.FindChild("Offset/Right/num").GetComponent<UIArrayTexture>();
        UIEventListener.Get(rootTransform.FindChild("Offset/Right/sprite").gameObject).onClick += (GameObject go) =>
        {
            GuildBossBuyBuffPanel.Open();
        };
        
    }
    /// <summary>
    /// Reuses existing rows for the first entries, clones the tmp template for any beyond them and
    /// hides leftover rows, then lets the grid reposition. For example, 3 entries over 5 rows fill
    /// rows 0-2 and hide rows 3 and 4. The buff level is drawn as a string by the UIArrayTexture.
    /// </summary>
    public void Updateinfo(GS2U_GuildBossRank info)
    {
        
        int i = 0;
        for (; i < info.m_listHurtList.Count; i++)
        {
            
            if (i < RankList.childCount)
            {
                SetRankItem(RankList.GetChild(i), info.m_listHurtList[i], i);
                RankList.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                GameObject item = NGUITools.AddChild(RankList.gameObject, rankprefab);
                SetRankItem(item.transform, info.m_listHurtList[i], i);
                item.SetActive(true);
            }
        }
        for (; i < RankList.childCount; i++)
        {
            RankList.GetChild(i).gameObject.SetActive(false);
        }
        RankList.GetComponent<UIGrid>().Reposition();
        Bufflevel.SetStrContent(info.m_buffLevel.ToString(),Color.white,(char)22);
    }

    /// <summary>
    /// The null check skips the update if it arrives before OnUIResLoaded has found the player row.
    /// </summary>
    public void Updateinfo(GS2U_MyGuildBossRank info)
    {
        if (MyRank != null)
        {
            MyRank.FindChild("Index").GetComponent<UILabel>().text = info.m_rank.ToString();
            MyRank.FindChild("Score").GetComponent<UILabel>().text = GuildBossPanel.GetHurt(info.m_myhurt);
            MyRank.FindChild("Name").GetComponent<UILabel>().text = PelnoTra.LPersistentData.props.GetBaseProp<string>(RolebaseAttribute.Name);

        }
        
    }



    /// <summary>
    /// Writes one row with a 1-based rank, the name and the damage formatted by
    /// GuildBossPanel.GetHurt.
    /// </summary>
    private void SetRankItem(Transform item, GuildHurtList info, int index)
    {
        item.FindChild("Index").GetComponent<UILabel>().text = (index + 1).ToString();
        item.FindChild("Name").GetComponent<UILabel>().text = info.m_name;
        item.FindChild("Score").GetComponent<UILabel>().text = GuildBossPanel.GetHurt(info.m_hurt);
            
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
    }

    private static UIEventListener.VoidDelegate bpl;
    /// <summary>
    /// Looks up the open rank panel through the UI manager and closes it if one is found.
    /// </summary>
    void Close(GameObject go)
    {
        GuildBossRankPanel panel = UIManager.Instance.FindUISceneByType<GuildBossRankPanel>(false);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel, true);
        }
       
    }
}
}
