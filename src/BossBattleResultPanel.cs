/*
 * Shows the end-of-battle boss ranking from the rank result stored in DailyManager: one list for
 * individual damage, one for guild damage, and a summary row each for the player and the player's
 * guild. The static Open stores the result type before the scene is found or opened. OnUIResLoaded
 * then wires the exit button and fills everything through InitData and SetList. The result type
 * lives in a static field that the exit handler and the button caption both read, and it is reset
 * to 0 when the scene is destroyed. The player's own rank and damage come from
 * BossBattleRankPanel's static fields.
 */
using Common;
using Daily;
using PelnoTra;
using Locale;
using Network.Messages;
using System.Collections.Generic;
using UnityEngine;

public class BossBattleResultPanel : UIScene
{
    /// <summary>
    /// Result type shared by all instances: 2 changes the exit caption, 0 makes the exit button
    /// leave the copy map, and any other value only closes the panel.
    /// </summary>
    static int mResultType = 0;

    Transform m_personalList;
    Transform m_familyList;

    Transform m_self;
    Transform m_family;

    UISprite m_resultSprite;

    UILabel btnLabel;

    /// <summary>
    /// Returns null and opens nothing while there is no rank result. Otherwise an existing instance
    /// is reused by reactivating it.
    /// </summary>
    public static BossBattleResultPanel Open(int resultType)
    {
        if (DailyManager.Instance.m_bossBattleRank == null)
        {
            return null;
        }
        mResultType = resultType;
        BossBattleResultPanel ui = UIManager.Instance.FindUISceneByType<BossBattleResultPanel>(false);
        if (ui == null)
        {
            ui = UIManager.Instance.OpenScene<BossBattleResultPanel>("UI/Panel/Daily/BossBattleResultPanel", true, true);
        }
        else
        {
            ui.gameObject.SetActive(true);
        }
        return ui;
    }

    public static void Close()
    {
        BossBattleResultPanel ui = UIManager.Instance.FindUISceneByType<BossBattleResultPanel>(false);
        if (ui != null)
        {
            UIManager.Instance.CloseScene(ui, true);
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        Transform panelTrans = _rootTransform.Find("Personal");
        m_personalList = panelTrans.Find("List/List");
        m_self = panelTrans.Find("List/Self");
        panelTrans = _rootTransform.Find("Family");
        m_familyList = panelTrans.Find("List/List");
        m_family = panelTrans.Find("List/Self");
        
        btnLabel = _rootTransform.Find("Bottom/Exit/msg_Label").GetComponent<UILabel>();
        m_resultSprite = _rootTransform.Find("Result").GetComponent<UISprite>();
        _LoadTexture(_rootTransform.Find("Static/BG").GetComponent<UITexture>(), "Textures/UI/Base_Bg_12");
        InitEvent();
        InitData();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        // Clears the shared type so a later instance does not inherit it.
        mResultType = 0;
    }

    void InitEvent()
    {
        UIEventListener.Get(_rootTransform.Find("Bottom/Exit").gameObject).onClick += OnClick_ExitMap;
    }

    void InitData()
    {
        GS2U_BossBattleRankResult result = DailyManager.Instance.m_bossBattleRank;
        if (result == null)
        {
            return;
        }

        // Only type 2 gets the team caption; every other type shows the leave-map caption.
        btnLabel.text = mResultType == 2 ? TextManager.GetText_S(TextDef.team_string_06) : TextManager.GetText_S(TextDef.worldboss_leavemap);
        SetList(m_personalList, result.m_rankList);
        SetList(m_familyList, result.m_guildrankList);

        RolePropertyComponent property = LPersistentData.props;

        UILabel label = m_self.Find("Rank").GetComponent<UILabel>();
        label.text = BossBattleRankPanel.m_myRank.ToString();
        label = m_self.Find("Name").GetComponent<UILabel>();
        label.text = property.GetBaseProp<string>(RolebaseAttribute.Name);
        label = m_self.Find("Value").GetComponent<UILabel>();
        label.text = UIData.FormatNum(BossBattleRankPanel.m_myHurt, 2);

        // A guild ID of 0 means no guild: only the Name label is written, with the no-guild text,
        // and Rank and Value keep whatever they held.
        if (property.GetBaseProp<int>(RolebaseAttribute.GuildID) != 0)
        {
            label = m_family.Find("Rank").GetComponent<UILabel>();
            label.text = BossBattleRankPanel.m_myFamilyRank.ToString();
            label = m_family.Find("Name").GetComponent<UILabel>();
            label.text = property.GetBaseProp<string>(RolebaseAttribute.GuildName);
            label = m_family.Find("Value").GetComponent<UILabel>();
            label.text = UIData.FormatNum(BossBattleRankPanel.m_myFamilyHurt, 2);
        }
        else
        {
            label = m_family.Find("Name").GetComponent<UILabel>();
            label.text = TextManager.GetText_S(TextDef.rank_my_guild_is_null);
        }
    }

    /// <summary>
    /// Hides every existing row first so rows from an earlier, longer list never stay visible. Then
    /// it reuses row i, or clones child 0 for entries past the existing rows, so the list needs at
    /// least one row. The rank shown is the list position plus one, not a value from the data.
    /// Example: 3 entries and 5 rows show rows 0 to 2 as 1, 2 and 3, and leave rows 3 and 4 hidden.
    /// </summary>
    void SetList(Transform transList, List<BossRankInfo> info)
    {
        for (int i = 0; i < transList.childCount; i++)
        {
            transList.GetChild(i).gameObject.SetActive(false);
        }
        if (info == null || info.Count == 0)
        {
            return;
        }

        Transform row = null;
        BossRankInfo rankInfo = null;
        for (int i = 0; i < info.Count; i++)
        {
            rankInfo = info[i];
            if (i < transList.childCount)
            {
                row = transList.GetChild(i);
            }
            else
            {
                row = Instantiate(transList.GetChild(0).gameObject, transList).transform;
            }
            row.gameObject.SetActive(true);
            UnityUtils.Reset(row);

            UILabel label = row.Find("Rank").GetComponent<UILabel>();
            label.text = (i+1).ToString();
            label = row.Find("Name").GetComponent<UILabel>();
            label.text = rankInfo.m_name;
            label = row.Find("Value").GetComponent<UILabel>();
            label.text = UIData.FormatNum(rankInfo.m_hurt, 2);
        }

        // Grid and scroll view are optional on the list; when present, the grid lays out the newly
        // shown rows and the scroll view goes back to its start.
        UIGrid grid = transList.GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.Reposition();
        }
        UIScrollView scrollView = transList.GetComponent<UIScrollView>();
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// The load is asynchronous. If the target is gone or the result is not a Texture2D, the result
    /// is unloaded instead of kept; a texture that is applied is recorded in the scene's dynamic
    /// texture list.
    /// </summary>
    private void _LoadTexture(UITexture bgTexture, string path)
    {
        TextureLoader.AsyncLoadTexture(path, (UnityEngine.Object retObject) =>
        {
            var loadedScreenTexture = retObject as Texture2D;
            if (bgTexture != null && loadedScreenTexture != null)
            {
                bgTexture.mainTexture = loadedScreenTexture;
                m_dynaUsedTextures.Add(loadedScreenTexture);
            }
            else
            {
                TextureLoader.UnloadTexture(ref loadedScreenTexture);
            }
        }, 0);
    }

    /// <summary>
    /// Refills in place with a new type; SetList hides the old rows first, so repeated calls leave
    /// no stale rows.
    /// </summary>
    public void UpdatePanel(int resultType)
    {
        mResultType = resultType;
        InitData();
    }

    /// <summary>
    /// Type 0 hands the click to ActivityPanel to leave the copy map; any other type closes just
    /// this panel.
    /// </summary>
    void OnClick_ExitMap(GameObject go)
    {
        if (mResultType == 0)
        {
            ActivityPanel.OnClickLeaveCopyMap(go);
        }
        else
        { 
            Close();
        }
    }
}
