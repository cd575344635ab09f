/*
 * Shows the player's progress in a tiered boss trial and its per-floor rewards, rebuilding the
 * labels, reward icons and boss preview from server replies. OnUIResLoaded caches widgets, wires
 * buttons, registers network handlers and sends the init request. The init ack and the first-kill
 * reward ack go through _InitData and then UpdateWarriortrialData. A sweep ack merges into the
 * stored init message before the same refresh, so m_WarriorMsg holds the state that the sweep and
 * challenge buttons read. The boss model loads asynchronously and is placed in a skin-change
 * callback; ClosePanel and OnPreDestroy unload it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Network;
using Network.Messages;
using Database;
using Common;
using Common.ResourceLoader;
using Game;
using GCGame.Table;
using TableTool;
using UnityEngine;
using UniScene;
using UnityEngine.UI;
using Locale;
using PlayerInfo.perk;
using StoryDialog;
using GCGame;
using Misc;
using GameCamera;
using MessageBox;
using Entries;
using Item;
using Goods;
using GCGame.UITools;
using Common.Util;
using Common.BehaviorTreeSystem;

public class BraveTrialsPanel : MaximizeBasePanel
{
    public static int WarriorTrialId = 394;
    public static int WarriorTrialMapId = 506;
	private UILabel m_Checkpoint;
    private GameObject m_FirstKillReward;
    private EntitySkin m_monsterSkinUI;
    private Transform m_model;
    private UILabel m_highestCheckpoint;//历史最高层数
    private UILabel m_IronCoinsNum;//铁币数量
    private UILabel m_TimeLimite;//限定时间
    private UILabel m_PassCount;//首杀数量
    private UIArrayTexture m_curCheckPoint;//当前层数
    private UIArrayTexture m_Attack;//推荐战力
    private UIArrayTexture m_force;//我的战力
    private Transform Hint;//条件说明
    private Transform FirstAward;
    private GameObject FirstBtn;
    private GameObject m_btnSweepCheckpoint;
    private GameObject m_btnCheckPoint;
    private Transform m_newch;

    private GameObject m_btnTheCharts;

    private int m_BossId = 0;
    /// <summary>
    /// Last sweep reply; only used to copy record, floor and coins into m_WarriorMsg.
    /// </summary>
    private GS2U_SweepWarriorTrialSuccess m_SweepMsg;
    /// <summary>
    /// Trial state from the latest init ack, null before it arrives and after ClosePanel; the sweep
    /// and challenge handlers return early while it is null.
    /// </summary>
    private GS2U_InitWarriorTrialAck m_WarriorMsg;
    /// <summary>
    /// Table row for the current floor, refreshed in UpdateWarriortrialData; btnCheckPointHandler
    /// reads its attack value.
    /// </summary>
    private Cfgwarriortrial m_warriortrial;
    private GameObject m_ButtonClose;
    private UITexture t_BG;
    private UITexture t_New;
    private UILabel m_BOSSname;

    private NetMessageReg m_msgReg;

    /// <summary>
    /// Floor whose first-kill reward the popup offers, computed in UpdateWarriortrialData and sent
    /// by the popup's Get button.
    /// </summary>
    private int curawardid;
    /// <summary>
    /// Row count of the trial table, used as the highest floor when clamping m_cur.
    /// </summary>
    private int m_WarriortrialCount;

    /// <summary>
    /// Reuses a panel already found by type and only reactivates its root; otherwise opens the
    /// prefab scene. Either way the panel is returned.
    /// </summary>
    public static BraveTrialsPanel Open()
    {
        BraveTrialsPanel panel = Common.UIManager.Instance.FindUISceneByType<BraveTrialsPanel>();
        if (panel == null)
        {
            panel = Common.UIManager.Instance.OpenScene<BraveTrialsPanel>("UI/Panel/BraveTrialsPanel/BraveTrialsPanel", true, true);
        }
        else // 若场景已存在的话 则直接re-open此scene
        {
            panel.rootGameObject.SetActive(true);
        }

        return panel;
    }

    public override UISceneType sceneType
    {
        get { return UISceneType.Normal; }
    }

    /// <summary>
    /// Runs once the prefab is loaded: caches widgets by hierarchy path, wires clicks and network
    /// handlers, then requests trial state from the server.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        t_BG = rootTransform.Find("PanelOffset/Offset/Static/BackGround").GetComponent<UITexture>();
        Transform rightPanel = rootTransform.Find("PanelOffset/Offset/RightPanel");

        m_btnTheCharts = rightPanel.Find("btnTheCharts").gameObject;
        UIEventListener.Get(m_btnTheCharts).onClick = btnTheChartsHandler;

        m_btnSweepCheckpoint = rightPanel.Find("Atrribute/btnSweepCheckPoint").gameObject;
        m_btnCheckPoint = rightPanel.Find("Atrribute/btnCheckPoint").gameObject;
        m_FirstKillReward = rightPanel.Find("Reward").gameObject;
        m_TimeLimite = rightPanel.FindChild("time/value").GetComponent<UILabel>();
        m_PassCount = rightPanel.FindChild("passcount/value").GetComponent<UILabel>();
        // These two use += so ClosePanel can remove exactly these handlers with -=.
        UIEventListener.Get(m_btnSweepCheckpoint).onClick += btnSweepCheckPointHandler;
        UIEventListener.Get(m_btnCheckPoint).onClick += btnCheckPointHandler;


        Transform leftPanel = rootTransform.Find("PanelOffset/Offset/LeftPanel");
        m_highestCheckpoint = leftPanel.Find("Atrribute/List/0/Value").GetComponent<UILabel>();
        m_IronCoinsNum = leftPanel.Find("Atrribute/List/1/Value").GetComponent<UILabel>();
        m_curCheckPoint = leftPanel.Find("Atrribute/List/2/Value").GetComponent<UIArrayTexture>();
        FirstBtn = leftPanel.FindChild("Frist/sprite").gameObject;
        m_Attack = leftPanel.Find("Text/bt").GetComponent<UIArrayTexture>();
        Hint = leftPanel.Find("Hint");
        m_force = leftPanel.Find("Text1/bt").GetComponent<UIArrayTexture>();
        m_BOSSname = leftPanel.Find("BOSSname").GetComponent<UILabel>();


        Transform MapInfoBasePanel = rootTransform.Find("PanelOffset/Offset/MAPInfoBasePanel");
        _LoadTexture(MapInfoBasePanel.Find("frame").GetComponent<UITexture>(), "Textures/UI/playerback");
        m_model = MapInfoBasePanel.Find("Info/Preview/Role");
        m_Checkpoint = MapInfoBasePanel.Find("Info/Checkpoint").GetComponent<UILabel>();
        FirstAward = MapInfoBasePanel.FindChild("FirstAward"); ;

        m_newch = MapInfoBasePanel.FindChild("new");
        t_New = m_newch.GetComponent<UITexture>();
        _LoadTexture(t_BG, "Textures/UI/Base_Bg_81");
        _LoadTexture(t_New, "Textures/UI/Base_Bg_82");

        UIEventListener.Get(MapInfoBasePanel.Find("Info/Preview/Drag").gameObject).onDrag = OnDragModel;
        // Asks the server for the first-kill reward of curawardid, cast to ushort;
        // UpdateWarriortrialData disables this button's collider while that floor is above the
        // record.
        UIEventListener.Get(FirstAward.FindChild("Get").gameObject).onClick += delegate (GameObject _go)
        {
            U2GS_WarriorFirstKillReward_Request msg = new U2GS_WarriorFirstKillReward_Request();
            msg.m_id = (ushort)curawardid;
            Networker.Instance.SendMessage(msg);
        };
        // The popup's Award container is emptied before icons are added and by the Close
        // handler, so opening it again shows a single set of icons.
        UIEventListener.Get(FirstBtn).onClick += delegate (GameObject _go)
        {
            FirstAward.gameObject.SetActive(true);
            // The label is set before the table checks, so it still updates when the row or its
            // awards are missing.
            FirstAward.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(TextManager.GetText_S(TextDef.warriortrial_rewardtips), curawardid);
            Cfgwarriortrial rd = Cfgwarriortrial.Get(curawardid);
            if (rd == null)
                return;
            if (rd.arrFirstkillaward == null)
                return;

            GameObject parentObj = FirstAward.transform.FindChild("Award").gameObject;
            // DestroyImmediate is needed for this loop: it lowers childCount on each pass, whereas
            // Destroy would leave the children in place until the frame ends.
            while (parentObj.transform.childCount > 0)
                DestroyImmediate(parentObj.transform.GetChild(0).gameObject);
            for (int i = 0; i < rd.arrFirstkillaward.Length; i++)
            {
                int id = rd.arrFirstkillaward[i].m_id;
                int itemCount = rd.arrFirstkillaward[i].m_num;
                GoodGrid goodGrid = null;
                Cfgitem item = null;
                Cfgequipment equip = null;
                // Ids below 30000 are looked up in the item table and the rest in the equipment
                // table; CreateReward uses the same split.
                bool isItem = id < 30000;
                if (isItem)
                {
                    item = Database.Cfgitem.GetFromDict(id);
                }
                else
                {
                    equip = Cfgequipment.GetFromDict(id);
                }
                if (isItem)
                {
                    goodGrid = GoodGrid.Create(item, itemCount);
                }
                else
                {
                    goodGrid = GoodGrid.Create(equip, itemCount);
                }
                // Depths 109 to 120 put the count above the icon and the icon above its
                // backgrounds inside the popup; CreateReward uses 9 and 10 for the in-panel list.
                goodGrid.transform.Find("Icon").GetComponent<UISprite>().depth = 110;
                goodGrid.transform.Find("BG").GetComponent<UISprite>().depth = 109;
                goodGrid.transform.Find("QualityBG").GetComponent<UISprite>().depth = 109;
                goodGrid.transform.Find("Num").GetComponent<UILabel>().depth = 120;

                Transform trans = goodGrid.transform;
                // Reparenting with a reset local transform and the parent's layer lets the UIGrid
                // place the icon and the same camera draw it.
                trans.parent = parentObj.transform;
                trans.localPosition = Vector3.zero;
                trans.localRotation = Quaternion.identity;
                trans.localScale = Vector3.one;
                goodGrid.gameObject.layer = parentObj.layer;
            }
            // Flags the grid to lay out its new children on its next update.
            parentObj.transform.GetComponent<UIGrid>().repositionNow = true;
        };
        UIEventListener.Get(FirstAward.FindChild("Close").gameObject).onClick += delegate (GameObject _go)
        {
            FirstAward.gameObject.SetActive(false);
            // Empties the Award container, as the open handler does, so the next open starts with
            // no icons.
            while (FirstAward.transform.FindChild("Award").childCount > 0)
                DestroyImmediate(FirstAward.transform.FindChild("Award").GetChild(0).gameObject);
        };
        m_ButtonClose = rootTransform.Find("PanelOffset/Offset/ButtonClose").gameObject;
        UIEventListener.Get(m_ButtonClose).onClick += ClosePanel;

        // Each reply type is bound to its own OnNetMessage overload; the registration is disposed
        // in OnPreDestroy.
        m_msgReg = new NetMessageReg(new KeyValuePair<MessageType, NetMessageHandler>[]
		{
			NetMessageReg.Bind<GS2U_SweepWarriorTrialSuccess>(OnNetMessage),
            NetMessageReg.Bind<GS2U_InitWarriorTrialAck>(OnNetMessage),
			NetMessageReg.Bind<GS2U_WarriorFirstKillReward_Ack>(OnNetMessage)
		});

        WarriorTrialInit();
        // The blur camera opened here is closed in OnPreDestroy.
        Common.UIManager.Instance.OpenCamera(Common.CameraType.ALL_PANELS_BLUR_EFFECT_CAMERA);

        m_WarriortrialCount = Cfgwarriortrial.rowCount;
    }
    /// <summary>
    /// 图片加载
    /// </summary>
    /// <param name="uiTexture"></param>
    /// <param name="name"></param>
    private void _LoadTexture(UITexture uiTexture, string name = "Textures/UI/playerback")
    {
        // Loads asynchronously, so the callback can run later. A loaded texture is kept in the
        // inherited m_dynaUsedTextures even when uiTexture is null, and a result that is not a
        // Texture2D is unloaded.
        TextureLoader.AsyncLoadTexture(name, (UnityEngine.Object retObject) =>
        {
            Texture2D gTexture = retObject as Texture2D;
            if (gTexture)
            {
                if (uiTexture != null)
                {
                    uiTexture.mainTexture = gTexture;
                    TextureLoader.ResizeUIByObj(uiTexture, retObject);
                }

                m_dynaUsedTextures.Add(gTexture);
            }
            else
            {
                TextureLoader.UnloadTexture(ref gTexture);
            }
        });
    }
    private void WarriorTrialInit()
    {
        // The request has no fields; the reply is handled by the GS2U_InitWarriorTrialAck
        // overload.
        U2GS_WarriorTrialInit msg = new U2GS_WarriorTrialInit();
        Networker.Instance.SendMessage(msg);
    }
    private void OnNetMessage(GS2U_SweepWarriorTrialSuccess msg)
    {
        // The sweep reply does not replace m_WarriorMsg; SweepUpdateData copies selected fields
        // into it.
        m_SweepMsg = msg;
        SweepUpdateData();
    }
    private void OnNetMessage(GS2U_InitWarriorTrialAck msg)
    {
        m_WarriorMsg = msg;
        _InitData();
    }
    private void OnNetMessage(GS2U_WarriorFirstKillReward_Ack msg)
    {
        // On success, lists the first-kill awards of the m_maxReward row, shows them in
        // ItemShowPanel and closes the popup. Success or not, the new m_maxReward is stored and
        // the panel is refreshed, so curawardid moves to the next floor with rewards.
        if (msg.m_isOK)
        {
            List<ShowItemInfo> items = new List<ShowItemInfo>();
            for (int i = 0; i < Cfgwarriortrial.Get(msg.m_maxReward).arrFirstkillaward.Length; ++i)
            {
                ShowItemInfo item = new ShowItemInfo();
                item.id = (uint)Cfgwarriortrial.Get(msg.m_maxReward).arrFirstkillaward[i].m_id;
                item.num = (uint)Cfgwarriortrial.Get(msg.m_maxReward).arrFirstkillaward[i].m_num;
                items.Add(item);
            }
            ItemShowPanel.OpenWithList(items);
            // Invokes the delegate on the Close button's listener directly, which hides the popup
            // and empties its icons.
            UIEventListener.Get(FirstAward.FindChild("Close").gameObject).onClick(FirstAward.FindChild("Close").gameObject);
        }
        m_WarriorMsg.m_maxReward = msg.m_maxReward;
        _InitData();
    }

    /// <summary>
    /// 更新播放器数据
    /// </summary>
    /// 
    private void UpdateWarriortrialData()
    {
        // Clamps the floor to the table size and writes it back, so the buttons use the clamped
        // value too; with 50 rows, a server floor of 51 shows and challenges floor 50.
        if (m_WarriorMsg.m_cur >= m_WarriortrialCount)
        {
            m_WarriorMsg.m_cur = (ushort)m_WarriortrialCount;
        }

        m_warriortrial = Cfgwarriortrial.Get(m_WarriorMsg.m_cur);
        m_curCheckPoint.SetFontScale(1.5f);
        m_curCheckPoint.SetStrContent(m_WarriorMsg.m_cur.ToString(), Color.white, '0');//当前层数
        m_highestCheckpoint.text = m_WarriorMsg.m_record + "/" + m_WarriorMsg.m_max;//历史最高层数
        // Power is the player's force plus the mount and pet battle value; btnCheckPointHandler
        // uses the same sum.
        ulong force = WorldState.activeScene.GetLocalPlayer().GetForce() + (ulong)Singleton<MountAndPet.MAndPManager>.Instance.GetCurBattleValue();
        m_Attack.GetComponent<UIArrayTexture>().SetStrContent(m_warriortrial.attack.ToString(), Color.white, '1');//推荐战力
        // This comparison picks the hint icon and text; the same test decides whether
        // btnCheckPointHandler shows the low-power dialog.
        if (force >= (ulong)m_warriortrial.attack)
        {
            Hint.FindChild("sprite").GetComponent<UISprite>().spriteName = "Select_0";
            Hint.FindChild("text0").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.warriortrial_aboveattack);
        }
        else
        {
            Hint.FindChild("sprite").GetComponent<UISprite>().spriteName = "Icon_0";
            Hint.FindChild("text0").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.warriortrial_belowattack);
        }
        Hint.FindChild("text1").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.warriortrial_freshtips);
        // maxTime is split into minutes and seconds, each padded to two digits; 125 becomes
        // "02:05".
        m_TimeLimite.text = string.Format("{0}:{1}", (m_warriortrial.maxTime / 60).ToString("00"), (m_warriortrial.maxTime % 60).ToString("00"));//限定时间
        m_PassCount.text = m_WarriorMsg.m_curCount.ToString();
        m_force.GetComponent<UIArrayTexture>().SetStrContent(force.ToString(), Color.white, '1');//我的战力
        // Rows that carry first-kill awards wrap the boss name in the warriortrial_name text;
        // other rows show the bare name.
        m_BOSSname.text = m_warriortrial.arrFirstkillaward.Length > 0 ? string.Format(TextManager.GetText_S(TextDef.warriortrial_name), Cfgmonster.Get(m_warriortrial.bossid).ShowName) : Cfgmonster.Get(m_warriortrial.bossid).ShowName;//BOSS名称

        // Scans from the floor after the last claimed reward up to m_max for the first row with
        // first-kill awards. With m_maxReward 4, floors 5 and 6 empty and floor 7 rewarded, the
        // result is 7. If no row qualifies, it stays at m_maxReward + 1.
        curawardid = m_WarriorMsg.m_maxReward + 1;
        for (int i = curawardid; i <= m_WarriorMsg.m_max; i++)
        {
            Cfgwarriortrial.Firstkillaward[] award = Cfgwarriortrial.Get(i).arrFirstkillaward;
            if (award != null && award.Length > 0)
            {
                curawardid = i;
                break;
            }
        }
        FirstBtn.transform.parent.FindChild("count").GetComponent<UIArrayTexture>().SetFontScale(0.7f);
        FirstBtn.transform.parent.FindChild("count").GetComponent<UIArrayTexture>().SetStrContent(curawardid.ToString() + '`', Color.white, '1');
        FirstAward.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(TextManager.GetText_S(TextDef.warriortrial_rewardtips), curawardid);
        // The reward is claimable once its floor is at or below the record. Then the red dot shows
        // and the Get button is white and clickable; otherwise it is grey with its collider off.
        if (curawardid <= m_WarriorMsg.m_record)
        {
            FirstBtn.transform.FindChild("red").gameObject.SetActive(true);
            FirstAward.FindChild("Get").GetComponent<UISprite>().color = Color.white;
            FirstAward.FindChild("Get").GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            FirstBtn.transform.FindChild("red").gameObject.SetActive(false);
            FirstAward.FindChild("Get").GetComponent<UISprite>().color = Color.gray;
            FirstAward.FindChild("Get").GetComponent<BoxCollider>().enabled = false;
        }
        // m_newch is hidden only while the record is above the current floor.
        if (m_WarriorMsg.m_record > m_WarriorMsg.m_cur)
        {
            m_newch.gameObject.SetActive(false);
        }
        else
        {
            m_newch.gameObject.SetActive(true);
        }


        // Old daily reward icons are cleared before the current row's icons are added.
        for (int i = 0, imax = m_FirstKillReward.transform.childCount; i < imax; i++)
        {
            Destroy(m_FirstKillReward.transform.GetChild(i).gameObject);
        }
        // The immediate pass makes childCount zero within this frame, before CreateReward adds
        // children to the same grid.
        while (m_FirstKillReward.transform.childCount > 0)
        {
            UnityEngine.Object.DestroyImmediate(m_FirstKillReward.transform.GetChild(0).gameObject);
        }
        // Each entry is an [id, count] pair that becomes one icon.
        int[][] daily = m_warriortrial.dailykillaward;
        if (daily.Length > 0)
        {
            for (int i = 0; i < daily.Length; i++)
            {
                CreateReward(daily[i][0], daily[i][1]);
            }
        }
        // Reposition lays out the grid immediately, unlike the popup's repositionNow flag.
        UIGrid grid = m_FirstKillReward.GetComponent<UIGrid>();
        grid.Reposition();

        // The boss preview is reloaded on every refresh.
        PreviewModel();
    }

    /// <summary>
    /// Builds one reward icon under m_FirstKillReward, which here holds the current floor's daily
    /// kill awards. The returned object is not used by the caller in this class.
    /// </summary>
    private GameObject CreateReward(int itemid, int itemCount)
    {
        GoodGrid goodGrid = null;
        Cfgitem item = null;
        Cfgequipment equip = null;
        bool isItem = itemid < 30000;
        if (isItem)
        {
            item = Cfgitem.GetFromDict(itemid);
        }
        else
        {
            equip = Cfgequipment.GetFromDict(itemid);
        }
        if (isItem)
        {
            goodGrid = GoodGrid.Create(item, itemCount);
        }
        else
        {
            goodGrid = GoodGrid.Create(equip, itemCount);
        }
        goodGrid.transform.Find("Icon").GetComponent<UISprite>().depth = 10;
        goodGrid.transform.Find("BG").GetComponent<UISprite>().depth = 9;
        goodGrid.transform.Find("QualityBG").GetComponent<UISprite>().depth = 9;


        Transform trans = goodGrid.transform;
        trans.parent = this.m_FirstKillReward.transform;
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
        trans.localScale = Vector3.one;
        goodGrid.gameObject.layer = this.m_FirstKillReward.layer;

        return goodGrid.gameObject;
    }

    /// <summary>
    /// Runs InitData before the trial-specific refresh; both server-ack paths that replace state go
    /// through here.
    /// </summary>
    private void _InitData()
    {
        InitData();
        UpdateWarriortrialData();
    }
    /// <summary>
    /// 贰通用播放器数据更新
    /// </summary>
    private void SweepUpdateData()
    {
        // Only record, current floor and coins come from the sweep; m_max, m_maxReward and
        // m_curCount keep their init-ack values.
        m_WarriorMsg.m_record = m_SweepMsg.m_record;
        m_WarriorMsg.m_cur = m_SweepMsg.m_cur;
        m_WarriorMsg.m_coin = m_SweepMsg.m_coin;
        UpdateWarriortrialData();
    }
    
    #region 底部按钮事件响应

    /// <summary>
    /// Opens the ranking panel on the warrior trial list.
    /// </summary>
    private void btnTheChartsHandler(GameObject go)
    {
        RankPanel.Open(RankPanel.TRankType.WarriorTrial);
    }

    private void btnSweepCheckPointHandler(GameObject go)
    {
        // Floors past the table size are rejected, as is a missing state.
        if (m_WarriorMsg == null || m_WarriorMsg.m_cur > m_WarriortrialCount)
            return;
        Cfgwarriortrial point = Cfgwarriortrial.Get(m_WarriorMsg.m_cur);
        // Without a map setting for the floor's map, the sweep button does nothing.
        Cfgmapsetting setting = point == null ? null : Cfgmapsetting.Get(point.mapid);
        if (setting != null)
        {
            CopyClearPanel cp = GlobalUI.sharedInstance.Get<CopyClearPanel>(GlobalUI.GroupId.Default);
            // The sweep request is sent only from the clear panel's confirm callback, with the map
            // id cast to byte.
            cp.OpenCopyClearPanel(setting, () =>
            {
                U2GS_SweepWarriorTrial trialMsg = new U2GS_SweepWarriorTrial();
                trialMsg.m_mapID = (byte)point.mapid;
                Networker.Instance.SendMessage(trialMsg);
            });
            // The current floor and record are handed to the clear panel after it is opened.
            GlobalUI.sharedInstance.Get<CopyClearPanel>(GlobalUI.GroupId.Default).m_curPoint = m_WarriorMsg.m_cur;
            GlobalUI.sharedInstance.Get<CopyClearPanel>(GlobalUI.GroupId.Default).m_historyMaxFloor = m_WarriorMsg.m_record;
        }
    }

    /// <summary>
    /// Chooses how to enter the floor. Team maps go through ToTeam. A solo map while in a team asks
    /// to leave first. Solo with no team starts at once when power is enough, otherwise a dialog
    /// offers to improve power or enter anyway. With no map setting, the begin request is sent
    /// directly.
    /// </summary>
    private void btnCheckPointHandler(GameObject go)
    {
        if (m_WarriorMsg == null || m_WarriorMsg.m_cur > m_WarriortrialCount)
            return;
        ulong force = WorldState.activeScene.GetLocalPlayer().GetForce() + (ulong)Singleton<MountAndPet.MAndPManager>.Instance.GetCurBattleValue();
        // Compares against m_warriortrial, the row from the last refresh.
        bool forceEnough = force >= (ulong)m_warriortrial.attack;
        NewTeamManager teamManager = Singleton<NewTeamManager>.Instance;
        Cfgwarriortrial point = Cfgwarriortrial.Get(m_WarriorMsg.m_cur);
        Cfgmapsetting setting = point == null ? null : Cfgmapsetting.Get(point.mapid);
        if (setting != null)
        {
            if (setting.teamtype > 0)
            {
                teamManager.ToTeam(setting.id);
            }
            else
            {
                if (teamManager.myTeamInfo != null)
                {
                    AskLeaveTeamToCopy((ulong)setting.id, forceEnough);
                }
                else
                {
                    if (forceEnough)
                    {
                        U2GS_BeginWarriorTrial msg = new U2GS_BeginWarriorTrial();
                        Networker.Instance.SendMessage(msg);
                    }
                    else
                    {
                        ButtonInformation upgrade = new ButtonInformation();
                        upgrade.buttonName = TextManager.GetText_S(TextDef.warriortrial_btn2);
                        upgrade.buttonFunc = delegate ()
                        {
                            MainMenuPanel.MainMenuFunc(TMenuType.ImproveForcePanel, 0);
                        };
                        ButtonInformation enter = new ButtonInformation();
                        enter.buttonName = TextManager.GetText_S(TextDef.warriortrial_btn1);
                        enter.buttonFunc = delegate ()
                        {
                            U2GS_BeginWarriorTrial msg = new U2GS_BeginWarriorTrial();
                            Networker.Instance.SendMessage(msg);
                        };
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsgNew, TextManager.GetText_S(TextDef.warriortrial_belowwarn), upgrade, enter, 0, MsgPriority.Low, true, true);
                    }
                }
            }
        }
        else
        {
            U2GS_BeginWarriorTrial msg = new U2GS_BeginWarriorTrial();
            Networker.Instance.SendMessage(msg);
        }
    }
    // 询问用户是否离开自己的队伍，进入副本
    private void AskLeaveTeamToCopy(ulong mapID, bool forceEnough)
    {
        ButtonInformation comfirm = new ButtonInformation();
        ButtonInformation cancel = new ButtonInformation();
        comfirm.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.C_4);
        cancel.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
        comfirm.buttonDelegate = delegate (GameObject o)
        {
            if (forceEnough)
            {
                Singleton<NewTeamManager>.Instance.RequestTeamOp(16, mapID);
            }
            else
            {
                ButtonInformation upgrade = new ButtonInformation();
                upgrade.buttonName = TextManager.GetText_S(TextDef.warriortrial_btn2);
                upgrade.buttonFunc = delegate ()
                {
                    MainMenuPanel.MainMenuFunc(TMenuType.ImproveForcePanel, 0);
                };
                ButtonInformation enter = new ButtonInformation();
                enter.buttonName = TextManager.GetText_S(TextDef.warriortrial_btn1);
                enter.buttonFunc = delegate ()
                {
                    Singleton<NewTeamManager>.Instance.RequestTeamOp(16, mapID);
                };
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsgNew, TextManager.GetText_S(TextDef.warriortrial_belowwarn), upgrade, enter, 0, MsgPriority.Low, true, true);
                
            }
        };
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, TextManager.GetText_S(TextDef.team_string_09), comfirm, cancel, 0, MsgPriority.Low, true, true);
    }
    /// <summary>
    /// A horizontal drag turns the model about Y by minus half the drag, so a 20-unit drag to the
    /// right rotates it by -10 degrees.
    /// </summary>
    private void OnDragModel(GameObject go, Vector2 delta)
    {
        if (m_monsterSkinUI != null && m_monsterSkinUI.root != null)
        {
            m_monsterSkinUI.root.transform.Rotate(0, -delta.x / 2, 0);
        }
    }
    /// <summary>
    /// Runs when the skin changes. Parents the model under m_model at unit scale, turned 180
    /// degrees, positions it, then loops idle with a 0.2 crossfade.
    /// </summary>
    private void OnSkinChange(int type, object param)
    {
        if (m_monsterSkinUI != null)
        {
            m_monsterSkinUI.root.parent = m_model;
            m_monsterSkinUI.root.localScale = Vector3.one;
            m_monsterSkinUI.root.localRotation = Quaternion.Euler(0, 180, 0);

            SetPetPos();

            m_monsterSkinUI.Play("idle", WrapMode.Loop, true, 0.2f);
            if (m_monsterSkinUI.mainAnimationPlayer != null)
            {
                // BasedOnRenderers culling is set on the main animation player when one exists.
                m_monsterSkinUI.mainAnimationPlayer.cullingType = AnimationCullingType.BasedOnRenderers;
            }
        }
    }
    /// <summary>
    /// Unloads any previous model, then scales m_model by 100 times the boss UIScale (1.5 gives
    /// 150). Creates a skin on the UI role layer; setting the body path starts the load that
    /// OnSkinChange completes.
    /// </summary>
    private void PreviewModel()
    {
        if(m_monsterSkinUI!=null)
        {
            EntitySkinManager.Instance.UnLoad(m_monsterSkinUI);
            m_monsterSkinUI = null;
        }
        Cfgmonster infomation = Cfgmonster.GetFromDict(m_warriortrial.bossid);
        float uiUnit = 100f * infomation.UIScale;
        m_model.localScale = Vector3.one * uiUnit;
        m_monsterSkinUI = EntitySkinManager.Instance.NewEntitySkin<EntitySkin>(0, LayerUtils.UIRole);
        m_monsterSkinUI.SetChangeCallback(OnSkinChange);
        
        if (infomation != null)
        {
            m_monsterSkinUI.SetSkinPath(SkinComponentsType.Body, infomation.modelPath);
        }
    }


    #endregion

    /// <summary>
    /// 关闭面板
    /// </summary>
    private void ClosePanel(GameObject go = null)
    {
        // Removes the button handlers and clears the state so later clicks hit the null guards.
        // The model is unloaded before the scene is closed.
        UIEventListener.Get(m_btnSweepCheckpoint).onClick -= btnSweepCheckPointHandler;
        UIEventListener.Get(m_btnCheckPoint).onClick -= btnCheckPointHandler;

        m_SweepMsg = null;
        m_WarriorMsg = null;
        m_warriortrial = null;
        //募集模型释放
        if (m_monsterSkinUI != null)
        {
            EntitySkinManager.Instance.UnLoad(m_monsterSkinUI);
            m_monsterSkinUI = null;
        }

        Common.UIManager.Instance.CloseScene(this);

    }

    /// <summary>
    /// Disposing the registration stops further replies from reaching this panel. Also closes the
    /// blur camera and unloads the model if ClosePanel did not.
    /// </summary>
    protected override void OnPreDestroy()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        if (Common.UIManager.Instance != null)
        {
            Common.UIManager.Instance.CloseCamera(Common.CameraType.ALL_PANELS_BLUR_EFFECT_CAMERA);
        }
        //募集模型释放
        if (m_monsterSkinUI != null)
        {
            EntitySkinManager.Instance.UnLoad(m_monsterSkinUI);
            m_monsterSkinUI = null;
        }
    }

    public override void OnUpdate()
    {              
    }

    /// <summary>
    /// 立即从面板队列中移除，此函数调用后，立即从面板队列中移除
    /// </summary>
    public override void OnInsertToList()
    {
        // When the panel enters the list, the preview's transform is hidden and it is repositioned
        // after a delay.
        base.OnInsertToList();
        if (m_monsterSkinUI != null)
        {
            m_monsterSkinUI.hideTransform = true;
            StartCoroutine(DelaySetEntitySkinPos());
        }
    }

    /// <summary>
    /// 立即重新插入面板队列，此函数调用后，立即重新插入面板队列
    /// </summary>
    public override void OnRemoveFormList()
    {
        // Reverses OnInsertToList: the preview is shown again and repositioned after the same
        // delay.
        base.OnRemoveFormList();
        if (m_monsterSkinUI != null)
        {
            m_monsterSkinUI.hideTransform = false;
            StartCoroutine(DelaySetEntitySkinPos());
        }
    }
    /// <summary>
    /// 延时设置保证正确
    /// </summary>
    /// <returns></returns>
    IEnumerator DelaySetEntitySkinPos()
    {
        // Waits two fixed-update steps before placing the model.
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        SetPetPos();
    }

    private void SetPetPos()
    {
        // The body's CharacterController height feeds the helper that offsets the model from
        // m_model's world position; the body must have that component.
        float hight = m_monsterSkinUI.body.gameObject.GetComponent<CharacterController>().height;
        m_monsterSkinUI.root.position = Common.CommonHelper.UIHelps.GetTargetObjectWorldPosAdjustedByUISize(m_model.position, hight);
    }
}
