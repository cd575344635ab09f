/*
 * Drives the battle-royale entry window: it builds a reward table by rank, and checks a player's
 * sign-up or cancel request before passing it to BattleRoyaleManager. Open reuses an existing
 * instance or loads the prefab, and OnUIResLoaded then finds the child widgets, wires their click
 * handlers, asks the manager for the max-force value and builds the reward rows. The match button
 * runs a fixed chain of checks: correct map, not already signed up, team leader or solo, weapon
 * equipped, entries left. Each check can end in a message box instead of a request. The background
 * texture loads asynchronously and is tracked in m_dynaUsedTextures once it arrives.
 */
using UnityEngine;
using Network;

public class BattleRoyaleEnterPanel : UIScene
{
    public const int TalkToNpcID = 4111;
    private const string texturePath = "Textures/UI/Alive_BG";

    Transform mTrans;
    GameObject close;
    UITexture texture;
    GameObject itemTmp;
    GameObject rankTmp;
    UIGrid rankGrid;
    GameObject matchBtn;
    GameObject cancelBtn;
    GameObject typePanel;
    GameObject closeTypePanel;
    UILabel maxForce;
    GameObject ruleBtn;
    GameObject rankBtn;
    string rankText = "";
    /// <summary>
    /// Returns the live panel, either the instance found by type (reactivated in case it was
    /// hidden) or a fresh one opened from the prefab path.
    /// </summary>
    public static BattleRoyaleEnterPanel Open()
    {
        BattleRoyaleEnterPanel scene = Common.UIManager.Instance.FindUISceneByType<BattleRoyaleEnterPanel>();
        if (scene == null)
        {
            scene = Common.UIManager.Instance.OpenScene<BattleRoyaleEnterPanel>("UI/Panel/BattleRoyalePanel/BattleRoyaleEnterPanel");
        }
        else
        {
            scene.gameObject.SetActive(true);
        }

        return scene;
    }

    public static void Close()
    {
        // Passing false to the lookup is also used in Close and by the equipment panel's Open; a
        // null result means nothing is open, and the call does nothing.
        BattleRoyaleEnterPanel scene = Common.UIManager.Instance.FindUISceneByType<BattleRoyaleEnterPanel>(false);
        if (scene != null)
        {
            Common.UIManager.Instance.CloseScene(scene);
        }
    }
    public override UISceneType sceneType { get { return UISceneType.SecondaryUI; } }

    protected override void OnUIResLoaded()
    {
        // Format string for each reward row's rank label; InitAward fills its first placeholder
        // with the rank number.
        rankText = Locale.TextManager.GetText_S(Locale.TextDef.common_Arena_RankShow);
        // applyMapID is cached on the instance, so the config array is read only while it is still
        // 0; its first entry is the map where sign-up is allowed.
        if (applyMapID == 0)
        {
            applyMapID = Database.Cfgglobalsetup.GetIntArray("alive_apply_map")[0];
        }
        mTrans = rootTransform.Find("Anchor/Offset");
        close = mTrans.Find("CloseButton").gameObject;
        UIEventListener.Get(close).onClick = CloseScene;

        texture = mTrans.Find("Content/texture").GetComponent<UITexture>();
        itemTmp = mTrans.Find("Content/award/itemTmp").gameObject;
        rankTmp = mTrans.Find("Content/award/rankTmp").gameObject;
        matchBtn = mTrans.Find("Content/matchBtn").gameObject;
        cancelBtn = mTrans.Find("Content/cancelBtn").gameObject;
        UIEventListener.Get(matchBtn).onClick = ClickMatch;
        UIEventListener.Get(cancelBtn).onClick = CancelApply;

        typePanel = mTrans.Find("Content/itemHelpPanel").gameObject;
        ruleBtn = mTrans.Find("Content/ruleBtn").gameObject;
        UIEventListener.Get(ruleBtn).onClick = (o) =>
        {
            typePanel.SetActive(true);
        };
        closeTypePanel = mTrans.Find("Content/itemHelpPanel/Content/CloseButton").gameObject;
        UIEventListener.Get(closeTypePanel).onClick = (o) =>
        {
            typePanel.SetActive(false);
        };
        maxForce = mTrans.Find("Content/maxForce/value").GetComponent<UILabel>();

        // Only sends the request; the maxForce label is written later, when SetMaxForce is called
        // with the value.
        Singleton<BattleRoyaleManager>.Instance.RequestMaxForce();
        rankGrid = mTrans.Find("Content/award/panel/grid").GetComponent<UIGrid>();
        rankBtn = mTrans.Find("Content/rank").gameObject;
        UIEventListener.Get(rankBtn).onClick = ClickRank;

        InitBgPic();

        // Must run after rankGrid, rankTmp and itemTmp are found above, because InitAward clones
        // those templates.
        Init();
    }
    void ClickRank(GameObject obj)
    {
        RankPanel.Open(RankPanel.TRankType.BattleRoyale);
        // The rank panel is opened first and this panel is closed afterwards, so the player moves
        // straight from one window to the other.
        CloseScene(null);
    }

    protected override void OnPreDestroy()
    {

    }

    public void SetMaxForce(ulong force)
    {
        maxForce.text = force.ToString();
    }

    void Init()
    {
        InitAward();
    }

    /// <summary>
    /// Builds one row per rank from 1 to rankCount, and inside each row one cell per reward item.
    /// Ranks with no reward config and items with no item config are skipped without leaving an
    /// empty row or cell.
    /// </summary>
    void InitAward()
    {
        // The number of ranks shown comes from the second entry of activity 25's limitGroup; if it
        // is 0 or less, no rows are built.
        int rankCount = Database.Cfgactivity.Get(25).limitGroup[1];
        Transform rankRow;
        Transform grid;
        UIGrid _grid = null;
        UISprite icon;
        UISprite quailty;
        Database.Cfgitem item;
        Database.Cfgalive_reward cfgReward = null;
        for (int i = 1; i <= rankCount; i++)
        {
            cfgReward = Database.Cfgalive_reward.GetCfgalive_reward(i);
            if (cfgReward != null)
            {
                rankRow = NGUITools.AddChild(rankGrid.gameObject, rankTmp).transform;
                rankRow.gameObject.SetActive(true);
                // With a rank text such as "Rank {0}" and i = 3, the label reads "Rank 3".
                rankRow.Find("rank").GetComponent<UILabel>().text = string.Format(rankText, i);
                _grid = rankRow.Find("grid").GetComponent<UIGrid>();
                for (int j = 0; j < cfgReward.Rewards.Count; j++)
                {
                    item = Database.Cfgitem.Get(cfgReward.Rewards[j].id);
                    if (item != null)
                    {
                        grid = NGUITools.AddChild(_grid.gameObject, itemTmp).transform;
                        grid.gameObject.SetActive(true);
                        icon = grid.Find("Icon").GetComponent<UISprite>();
                        quailty = grid.Find("QualityBg").GetComponent<UISprite>();
                        UIResourPath.SetAllIcon(ResourceType.Item, icon, item.iconPath.ToString());
                        UIResourPath.SetQualityBgGrid(quailty, item.quality);
                        grid.Find("Num").GetComponent<UILabel>().text = cfgReward.Rewards[j].num.ToString();
                        // Stores the item id as a string, which ClickItem parses back to an int to
                        // open the item tips.
                        Common.UICustomDataHolder.Get(grid.gameObject).data = item.id.ToString();
                        UIEventListener.Get(grid.gameObject).onClick = ClickItem;
                    }
                }
                // Each row's inner grid is laid out once all of its cells are added, and the outer
                // grid only after every row exists, so the row sizes are final.
                _grid.Reposition();
            }
        }
        rankGrid.Reposition();
    }

    void ClickItem(GameObject obj)
    {
        // The data comes from item.id.ToString() in InitAward; an id of 0 shows no tips.
        int typeID = int.Parse((Common.UICustomDataHolder.Get(obj).data as string));
        if (typeID != 0)
            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(typeID, obj);
    }

    /// <summary>
    /// Read by ClickMatch and by the transfer callback. It is set from config in OnUIResLoaded if
    /// it is still 0.
    /// </summary>
    int applyMapID = 0;
    void ClickMatch(GameObject obj)
    {
        //切换地图
        if (WorldState.activeScene != null && WorldState.activeScene.mapId != applyMapID)
        {
            Database.Cfgmapsetting map = Database.Cfgmapsetting.Get(applyMapID);
            if (map != null)
            {
                ButtonInformation okBtn = new ButtonInformation();
                ButtonInformation cancelBtn = new ButtonInformation();
                okBtn.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
                cancelBtn.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
                okBtn.buttonDelegate = (o) =>
                {
                    Network.Messages.U2GS_TransferMap request = new Network.Messages.U2GS_TransferMap();
                    request.m_mapId = (uint)applyMapID;
                    request.m_waypointName = "StartPoint1";
                    Network.Networker.Instance.SendMessage(request);
                };
                // The map's display name is passed for both placeholders of the localized
                // confirmation text.
                string strMsg = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.alive_transconfirm), map.show_name, map.show_name);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, strMsg, okBtn, cancelBtn, 40, MsgPriority.Low);
            }
            return;
        }

        // A non-null aliveApply means a sign-up is already pending, so a second request is refused
        // with a prompt.
        if (Singleton<BattleRoyaleManager>.Instance.aliveApply != null)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.alive_signupok2));
            return;
        }
        //我是队员
        if (Singleton<NewTeamManager>.Instance.myTeamInfo != null && !Singleton<NewTeamManager>.Instance.IsLeader())
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.alive_captainsignup));
            return;
        }
        //无武器
        if (Singleton<Goods.BackpackInfoManager>.Instance.GetEquipIDByType(EquipmentDefine.EquipmentType.Weapon) == 0)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.alive_sign_noweapon));
            return;
        }
        //无进入次数提示
        Database.CfgDailyInterface cfgInfo = Database.CfgDailyInterface.Get(38);
        // Remaining entries = daily quota (cfgInfo.num) + bought entries - entries used. With a
        // quota of 3, 1 bought and 4 used, 3 + 1 - 4 = 0, so the warning below is shown.
        int entCount = Singleton<Daily.DailyManager>.Instance.GetMapEnterCountByType(Daily.DailyType.BattleRoyale);
        int mapIdBR = Singleton<Daily.DailyManager>.Instance.GetMapIdByType(Daily.DailyType.BattleRoyale);
        // Bought entries are counted for the battle-royale map id reported by DailyManager, using
        // the 106 argument.
        int buyCountBR = Singleton<Daily.DailyManager>.Instance.GetBuyMapEnterTimesCount(mapIdBR, 106);
        Database.Cfgmapsetting cfgMap = Database.Cfgmapsetting.Get(mapIdBR);

        // A quota of 0 or a missing config skips the warning. When entries are used up, the
        // confirm button still sends the sign-up request; the dialog only warns the player first.
        if (cfgMap != null && cfgInfo != null && cfgInfo.num != 0 && (cfgInfo.num + buyCountBR) - entCount <= 0)
        {
            ButtonInformation okButton = new ButtonInformation();
            ButtonInformation cancelButton = new ButtonInformation();
            okButton.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
            cancelButton.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
            okButton.buttonDelegate = (o) =>
            {
                Singleton<BattleRoyaleManager>.Instance.AliveApply_Request();
            };

            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, Locale.TextManager.GetText_S(Locale.TextDef.alive_noefficientcount), okButton, cancelButton, 40, MsgPriority.Low);
            return;
        }
        // Reached only after every check above has passed.
        Singleton<BattleRoyaleManager>.Instance.AliveApply_Request();
    }

    void CancelApply(GameObject obj)
    {
        // Cancelling needs a pending sign-up, which is the reverse of the check in ClickMatch.
        if (Singleton<BattleRoyaleManager>.Instance.aliveApply == null)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.alive_needsignup));
            return;
        }
        //我是队员
        if (Singleton<NewTeamManager>.Instance.myTeamInfo != null && !Singleton<NewTeamManager>.Instance.IsLeader())
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.alive_captaincamcel));
            return;
        }

        Singleton<BattleRoyaleManager>.Instance.CancelApply();
    }

    /// <summary>
    /// Shared handler for the close button and ClickRank, which passes null; the GameObject
    /// argument is ignored.
    /// </summary>
    void CloseScene(GameObject obj)
    {
        Common.UIManager.Instance.CloseScene(this);
    }


    void InitBgPic()
    {
        // The callback uses this local copy of the panel rather than the field, and tPanel is
        // cleared after the callback runs so the closure no longer holds the panel.
        BattleRoyaleEnterPanel tPanel = this;
        TextureLoader.AsyncLoadTexture(texturePath, delegate(UnityEngine.Object retObject)
        {
            Texture2D loadTexture = retObject as Texture2D;
            if (tPanel != null)
            {
                // A failed load leaves the texture widget as it was. When the panel check passes,
                // the result goes into m_dynaUsedTextures; when it fails, the texture is unloaded
                // here instead.
                if (loadTexture != null)
                    texture.mainTexture = loadTexture;
                m_dynaUsedTextures.Add(loadTexture);
            }
            else
            {
                TextureLoader.UnloadTexture(ref loadTexture);
            }
            tPanel = null;
        });
    }
}
