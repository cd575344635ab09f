/*
 * Runs a lottery panel that draws one or ten items, paid in gold or diamonds as set by a config
 * cost row, with a timed free single draw. Open finds or opens the scene and sets the gold or
 * diamond mode. OnUIResLoaded binds the widgets, registers the two server messages and requests
 * the free-draw reset time, and OnStart then reads the cost row and loads the preview model. The
 * reset-time reply seeds a seconds counter that OnUpdate ticks down until the free draw unlocks.
 * The buttons confirm the cost and send a draw request, and the result reply either plays effects
 * and waits or fills the one or ten reward slots at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PelnoTra;
using LayerUtils = UniScene.LayerUtils;
using ResManager = Res.ResManager;
using Locale;
using TaskSystem;
using UniScene;
using Common;

public class ForServantRewardPanel : UIScene {
    /// <summary>
    /// Reuses a panel that is already open by reactivating its root, so only one instance exists.
    /// The mode is assigned after the open call returns, so anything that reads m_isDiamontLettery
    /// during that call sees the earlier value, which is false on a new instance.
    /// </summary>
    public static ForServantRewardPanel Open(bool letteryTpye)
    {
        ForServantRewardPanel instance = UIManager.Instance.FindUISceneByType<ForServantRewardPanel>(false);
        if (instance == null) {
            instance = UIManager.Instance.OpenScene<ForServantRewardPanel>("UI/Panel/ForServantsPanel/ForServantRewardPanel", true, true);
        } else {
            instance.rootGameObject.SetActive(true);
        }
        instance.m_isDiamontLettery = letteryTpye;
        return instance;
    }

    /// <summary>
    /// Detaches and unloads the model held through the ref, then loads the prefab at modelPath only
    /// if the asset exists. If the asset is missing or loading fails, mode is not reassigned after
    /// the unload.
    /// </summary>
    private void UpdateModel(ref Transform mode,Transform parent,string modelPath)
    {
        if( mode != null )
        {
            mode.parent = null;
            GameAssetsLoader.Unload(ref mode);
        }
        if (ResourcesUtils.ExistAsset(modelPath, AssetsUtils.m_extPrefab))
        {
            Transform modelTransform = GameAssetsLoader.LoadModelFromFile(modelPath);
            if (modelTransform)
            {
                mode = modelTransform;
                OnModelLoaded(modelTransform, parent);
            }
        }
    }

    /// <summary>
    /// Points every Xffect component at the UI 3D camera so the model's effects render with it. It
    /// then parents the model, moves the whole hierarchy to the UIRole layer, and applies a fixed
    /// 0.4 scale and m_modelPos.
    /// </summary>
    private void OnModelLoaded(Transform trans, Transform parent)
    {
        if (trans != null)
        {
            Camera cam = UIManager.Instance.Camera3D;
            Xft.XffectComponent[] xffs = trans.GetComponentsInChildren<Xft.XffectComponent>();
            for (int i = 0; i < xffs.Length; ++i)
            {
                if (xffs[i] != null)
                {
                    xffs[i].MyCamera = cam;
                }
            }
            trans.parent = parent;
            Common.UnityUtils.SetLayerRecursively(trans, LayerUtils.UIRole, true);
            trans.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            trans.localPosition = m_modelPos;
        }
    }
    #region UIScene FUNC And CallBack
    /// <summary>
    /// Widgets are bound by fixed child paths. If a path is missing, Find returns null and the
    /// chained GetComponent or gameObject access throws.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        m_Offset = rootTransform.Find("Offset");
        m_CountDown_0 = m_Offset.Find("Btns/CountDown_0").GetComponent<UILabel>();
        m_CountDown_0.text = "";
        m_needMoney_0 = m_Offset.Find("Btns/needMoney_0").GetComponent<UILabel>();
        m_needMoney_1 = m_Offset.Find("Btns/needMoney_1").GetComponent<UILabel>();
        // InitPanel and GetCountDownTime overwrite this text with the real cost or the free label.
        m_needMoney_1.text = "98";
        m_title_labe = m_Offset.Find("title_labe").GetComponent<UILabel>();
        m_playEffect = m_Offset.Find("Progressive/playEffect");
        m_itemOneList = m_Offset.Find("Progressive/itemOneList");
        m_itemTenList = m_Offset.Find("Progressive/itemTenList");
        m_diamond_1 = m_Offset.Find("MoneyType/diamond_1").gameObject;
        m_diamond_10 = m_Offset.Find("MoneyType/diamond_10").gameObject;
        m_gold_1 = m_Offset.Find("MoneyType/gold_1").gameObject;
        m_gold_10 = m_Offset.Find("MoneyType/gold_10").gameObject;
        m_tips = m_Offset.Find("Btns/tips").GetComponent<UILabel>();
        // The ten slots are found by the names item_0 to item_(childCount-1), so every child must
        // follow that naming. The list order is the order in which ShowLetteryResult fills
        // results.
        for (int i = 0; i < m_itemTenList.childCount; i++)
        {
            m_rewardItemList.Add(m_itemTenList.Find("item_" + i).gameObject);
        }
        m_SkipAnimation = m_Offset.Find("SkipAnimation").gameObject;
        m_modelParent_0 = m_Offset.FindChild("Progressive/Preview_0/Model");

        UIEventListener.Get(m_Offset.Find("Btns/onceLetteryBtn/Bg").gameObject).onClick = btnOnceLetteryHandler;
        UIEventListener.Get(m_Offset.Find("Btns/tenLetteryBtn/Bg").gameObject).onClick = btnTensLetteryHandler;
        UIEventListener.Get(rootTransform.Find("Offset/Btns/CloseBtn").gameObject).onClick = btnCloseHandler;

        GameObject ToggleSwitch = m_SkipAnimation.transform.FindChild("Switch").gameObject;
        // The daily free limits are read here. InitPanel and GetCountDownTime compare the daily
        // free counts against them.
        m_divine_freegoldlimit = Database.Cfgglobalsetup.GetInt("divine_freegoldlimit");
        m_divine_freediamondlimit = Database.Cfgglobalsetup.GetInt("divine_freediamondlimit");
        if (ToggleSwitch != null)
        {
            UIToggle toggle = ToggleSwitch.GetComponent<UIToggle>();
            // The switch starts off, which matches the default m_isSkipAnimation of false.
            toggle.value = false;
        }

        if (m_SkipAnimation != null)
        {
            // On each switch click, the toggle state is read again. m_waitCheckTime becomes 0.5 s
            // when skipping and 1 s otherwise. That value throttles both draw buttons and sets how
            // long OnPlayEffect waits before showing results.
            AccessCheckBoxClickFunc(m_SkipAnimation, (_go) =>{
                m_isSkipAnimation = GetCheckBoxState(m_SkipAnimation) == 1 ? true : false;
                m_waitCheckTime = m_isSkipAnimation ? 0.5f : 1f;
            });
        }
        InitMeassage();
    }

    private void btnCloseHandler(GameObject go)
    {
        UIManager.Instance.CloseScene(this, true);
    }
    /// <summary>
    /// Single draw. When no free draw is available, it checks the balance in the configured
    /// currency and asks for confirmation, and confirming runs the same steps as the free path. A
    /// money type other than 1 or 3 skips the balance check and leaves the currency name empty.
    /// </summary>
    private void btnOnceLetteryHandler(GameObject go)
    {
        // Clicks before m_initCheckBtnTime are ignored. For example, a draw at Time.time 10 with a
        // 1 s wait sets the time to 11, so a click at 10.6 does nothing.
        if (Time.time < m_initCheckBtnTime)
        {
            return;
        }
        if (!m_isCanFreeLettery)
        {
            if (m_moneyType == 1)
            {
                if (LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Gold) < m_needMoney)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.J_2), null, null, 0, MsgPriority.Low, true, true);
                    return;
                }
            }
            else if (m_moneyType == 3)
            {
                if (LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond) < m_needMoney)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.NotEnough_dimond), null, null, 0, MsgPriority.Low, true, true);
                    return;
                }
            }
            ButtonInformation bInfo = new ButtonInformation();
            bInfo.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            // Here the throttle is set only on confirm, so cancelling the dialog does not block
            // the next click.
            bInfo.buttonFunc = delegate()
            {
                RemoveChild();
                m_initCheckBtnTime = m_waitCheckTime + Time.time;
                m_isTenLettery = false;
                SendOnceLettery();
            };
            ButtonInformation bInfo2 = new ButtonInformation();
            bInfo2.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            bInfo2.buttonFunc = null;
            string text = string.Empty;

            if (m_moneyType == 1)
            {
                text= TextManager.GetText_S(TextDef.role_gold);
            }
            else if(m_moneyType == 3)
            {
                text=  TextManager.GetText_S(TextDef.role_diamond);
            }
            // Builds the cost as the amount followed by the currency name, for example 100 and the
            // gold text. That string fills the {0} of the confirmation text.
            string costText = "{0}{1}";
            costText = string.Format(costText, m_needMoney, text);
            text = string.Format(TextManager.GetText_S(TextDef.isLetteryOnece), costText);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, text, bInfo, bInfo2, 0, MsgPriority.Low, true, true);
            return;
            
        }
        RemoveChild();
        m_initCheckBtnTime = m_waitCheckTime + Time.time;
        m_isTenLettery = false;
        SendOnceLettery();
    }
    /// <summary>
    /// Ten draws are never free. Unlike the single draw, the throttle is set before the balance
    /// check, so a failed check or a cancelled dialog still blocks clicks for m_waitCheckTime.
    /// </summary>
    private void btnTensLetteryHandler(GameObject go)
    {
        if (Time.time < m_initCheckBtnTime)
        {
            return;
        }
        m_initCheckBtnTime = m_waitCheckTime + Time.time;
        if (m_moneyType == 1)
        {
            if (LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Gold) < m_needTensMoney)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.J_2), null, null, 0, MsgPriority.Low, true, true);
                return;
            }
        }
        else if (m_moneyType == 3)
        {
            if (LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond) < m_needTensMoney)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.NotEnough_dimond), null, null, 0, MsgPriority.Low, true, true);
                return;
            }
        }
        ButtonInformation bInfo = new ButtonInformation();
        bInfo.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
        bInfo.buttonFunc = delegate()
        {
            // Set before sending, so that when the result arrives ShowLetteryResult shows the
            // ten-slot list.
            m_isTenLettery = true;
            RemoveChild();
            SendTenLettery();
        };
        ButtonInformation bInfo2 = new ButtonInformation();
        bInfo2.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
        bInfo2.buttonFunc = null;
        string text = string.Empty;
        if (m_moneyType == 1)
        {
            text = TextManager.GetText_S(TextDef.role_gold);
        }
        else if (m_moneyType == 3)
        {
            text = TextManager.GetText_S(TextDef.role_diamond);
        }
        string costText = "{0}{1}";
        costText = string.Format(costText, m_needTensMoney, text);
        text = string.Format(TextManager.GetText_S(TextDef.isLetteryTens), costText);
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, text, bInfo, bInfo2, 0, MsgPriority.Low, true, true);
    }
    #endregion

    #region NetMessage
    private void InitMeassage()
    {
        // The registration is kept in m_msgReg until OnPreDestroy disposes it. The reset-time
        // request is sent only after the handlers exist, so its reply is not missed.
        m_msgReg = new Network.NetMessageReg(new KeyValuePair<Network.Messages.MessageType, Network.NetMessageHandler>[]
        {
            Network.NetMessageReg.Bind((Network.Messages.GS2U_LotteryResetTime msg) =>
            {
                OnNetMessage(msg);
            }),
            Network.NetMessageReg.Bind((Network.Messages.GS2U_LotteryResult msg) =>
            {
                OnNetMessage(msg);
            })
        });
        Network.Messages.U2GS_RequestLotteryResetTime msgRq = new Network.Messages.U2GS_RequestLotteryResetTime();
        Network.Networker.Instance.SendMessage(msgRq);
    }
    #endregion

    protected override void OnStart()
    {
        base.OnStart();
        // Runs after base.OnStart, so the widgets and free limits bound in OnUIResLoaded are
        // expected to be in place.
        InitPanel();
    }

    #region UPDATE COUNTDOWNTIME
    /// <summary>
    /// Ticks at most once per m_waitTime seconds while m_endTime_0 is above zero. Each frame makes
    /// at most one CountDown call, so a frame longer than a second still removes only one second
    /// from the counter.
    /// </summary>
    public override void OnUpdate()
    {
        if (m_endTime_0 > 0 && m_initTime < Time.time)
        {
            CountDown(ref m_endTime_0, ref m_hours_0, ref m_minutes_0, ref m_seconds_0, m_CountDown_0);
            m_initTime = Time.time + m_waitTime;
        }
    }
    #endregion

    #region FUNC
    private void InitPanel()
    {
        // The lottery camera opened here is closed in OnPreDestroy.
        UIManager.Instance.OpenCamera(Common.CameraType.Lottery);
        
        TextureLoader.AsyncLoadTexture("Textures/UI/BG_Diamond", delegate(UnityEngine.Object retObject)
        {
            // The load finishes later, so the panel is looked up again. If it has closed, the
            // texture is unloaded; otherwise it is added to m_dynaUsedTextures.
            ForServantRewardPanel panel = UIManager.Instance.FindUISceneByType<ForServantRewardPanel>(false);
            Texture2D cn = retObject as Texture2D;
            if (panel != null)
            {
                UITexture bg = panel.m_Offset.FindChild("Progressive/FrameBg").GetComponent<UITexture>();
                if (bg != null && cn != null)
                {
                    bg.mainTexture = cn;
                }
                m_dynaUsedTextures.Add(cn);
            }
            else
            {
                TextureLoader.UnloadTexture(ref cn);
            }
        });
        
        // Row 1 of divine_cost is used for diamond mode and row 0 for gold. Each row holds money
        // type, single cost and ten cost. For example, a row {3, 50, 450} gives diamonds, 50 per
        // draw and 450 for ten.
        int[][] divine_cost = Database.Cfgglobalsetup.GetIntArray_2d("divine_cost");
        if (divine_cost != null)
        {
            // Once the daily free count reaches its limit, the countdown stops because m_endTime_0
            // is zeroed, and the single cost is shown instead of the free label.
            bool overTime = false;
            if (m_isDiamontLettery && ForServantsPanel.DailySubType_Lottery_DiamondFreeNumber >= m_divine_freediamondlimit)
            {
                overTime = true;
                m_endTime_0 = 0;
            }
            else if (!m_isDiamontLettery && ForServantsPanel.DailySubType_Lottery_GoldFreeNumber >= m_divine_freegoldlimit)
            {
                overTime = true;
                m_endTime_0 = 0;
            }
            m_tips.text = m_isDiamontLettery ? TextManager.GetText_S(TextDef.divine_Specialsting):TextManager.GetText_S(TextDef.divine_Commonsting);
            m_title_labe.text = m_isDiamontLettery ? TextManager.GetText_S(TextDef.divine_Specialtitle) : TextManager.GetText_S(TextDef.divine_Commontitle);

            int controlNum = m_isDiamontLettery ? 1 : 0;
            int[] changeData = divine_cost[controlNum];
            m_moneyType = changeData[0];
            m_needMoney = changeData[1];
            m_needTensMoney = changeData[2];
            if (overTime)
            {
                m_needMoney_1.text = m_needMoney.ToString();
            }
            else
            {
                // If the limit is not reached, the single cost is shown while a countdown is
                // running and the free label when m_endTime_0 is zero.
                m_needMoney_1.text = m_endTime_0 > 0 ? changeData[1].ToString() : TextManager.GetText_S(TextDef.lottery_Free);
            }
            m_needMoney_0.text = m_needTensMoney.ToString();

            //money 1 is gold
            //money 3 is diamond
            if (m_moneyType == 1)
            {
                m_gold_10.SetActive(true);
                m_gold_1.SetActive(true);
                m_diamond_10.SetActive(false);
                m_diamond_1.SetActive(false);
            }
            else if (m_moneyType == 3)
            {
                m_gold_10.SetActive(false);
                m_gold_1.SetActive(false);
                m_diamond_10.SetActive(true);
                m_diamond_1.SetActive(true);
            }
        }
        // Diamond mode previews m_path_1 and gold mode previews m_path_0.
        string path = m_isDiamontLettery ? m_path_1 : m_path_0;
        UpdateModel(ref m_model_0, m_modelParent_0, path);
    }
    /// <summary>
    /// Works like the background load, and also activates the target texture and its parent once
    /// the texture arrives.
    /// </summary>
    private void LoadTexture(string path, UITexture go)
    {
        TextureLoader.AsyncLoadTexture(path, delegate(UnityEngine.Object retObject)
        {
            ForServantRewardPanel panel = UIManager.Instance.FindUISceneByType<ForServantRewardPanel>(false);
            Texture2D newTexture = retObject as Texture2D;
            if (panel != null && newTexture != null)
            {
                if (go != null)
                {
                    go.mainTexture = newTexture;
                    go.gameObject.SetActive(true);
                    go.transform.parent.gameObject.SetActive(true);
                }
                m_dynaUsedTextures.Add(newTexture);
            }
            else
            {
                TextureLoader.UnloadTexture(ref newTexture);
            }
        });
    }
    /// <summary>
    /// Takes the reset seconds for the current mode and splits them into hours, minutes and
    /// seconds. GetCountDownTime also sets the free state and the labels.
    /// </summary>
    private void OnNetMessage(Network.Messages.GS2U_LotteryResetTime msg)
    {
        m_endTime_0 = m_isDiamontLettery ? msg.m_diamondFreeRstTime : msg.m_goldFreeRstTime;
        GetCountDownTime(m_endTime_0, ref m_hours_0, ref m_minutes_0, ref m_seconds_0);
    }
    /// <summary>
    /// Stores the result for ShowLetteryResult and hides the preview model. m_isTenLettery, from
    /// the last confirmed click, decides which layout is filled.
    /// </summary>
    private void OnNetMessage(Network.Messages.GS2U_LotteryResult msg)
    {
        if (msg == null)
        {
            return;
        }
        m_GS2U_LotteryResult = msg;
        m_modelParent_0.gameObject.SetActive(false);
        if (!m_isSkipAnimation)
        {
            OnPlayEffect();
        }
        else
        {
            ShowLetteryResult();
        }
        
    }
    //刷新抽奖获得物品数据
    private void UpdateItemGroodData(Transform itemTran, Network.Messages.LotteryItem lotteryItem, bool isReward = false)
    {
        // A null item returns before the slot's old children are removed.
        if (lotteryItem == null)
        {
            return;
        }
        //删除此块上所有的子对象
        for (int i = 0; i < itemTran.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount does not change during
            // this loop and every child is reached.
            Destroy(itemTran.GetChild(i).gameObject);
        }

        Database.Cfgitem cfg = null;
        GoodGrid goodGrid = null;

        //大于30000表示是奇门材料。 表现上跟物品一样
        bool isItem = lotteryItem.m_itemId < 30000;
        // Only ids below 30000 are looked up in Cfgitem. Any other id, or one missing from the
        // table, returns before the slot gets a grid.
        if (isItem)
        {
           cfg = Database.Cfgitem.GetFromDict(lotteryItem.m_itemId);
        }
        if (isItem && cfg != null)
        {
            goodGrid = GoodGrid.Create(cfg, lotteryItem.m_itemNumber);
        }
        
        if (goodGrid == null)
        {
            return;
        }
        goodGrid.gameObject.name = lotteryItem.m_itemId.ToString();
        goodGrid.gameObject.SetActive(true);
        // The icon at depth 12 sits above the quality frame and background at 11. Flash effect
        // textures at 13 sit above both.
        goodGrid.transform.Find("Icon").GetComponent<UISprite>().depth = 12;
        goodGrid.transform.Find("QualityBG").GetComponent<UISprite>().depth = 11;
        //设置绑定状态
        goodGrid.transform.Find("Bind").gameObject.SetActive(lotteryItem.m_isBind < 1 ? false : true);
        Transform bgTransform = goodGrid.transform.Find("BG");
        bgTransform.GetComponent<UISprite>().depth = 11;
        //位置
        Transform buildTransform = goodGrid.transform;
        // Reparents the grid into the slot, resets its local transform, and copies the slot's
        // layer to the grid root object only.
        buildTransform.parent = itemTran;
        buildTransform.localPosition = Vector3.zero;
        buildTransform.localRotation = Quaternion.identity;
        buildTransform.localScale = Vector3.one;
        goodGrid.gameObject.layer = itemTran.gameObject.layer;

        //如果物品是servant，那么取到战姬配置表，做字段判断。 如果Is_flash大于0 做相关表现
        Database.Cfgdivine cfgdivine = Database.Cfgdivine.GetEx(lotteryItem.m_pondID, lotteryItem.m_onlyID);
        // Only when isReward is false, a role reward gets a copy of the Num label, offset 32 units
        // right, with the obtained text, and its icon is greyed.
        if ((lotteryItem.m_roleID > 0) && isReward == false)
        {
            GameObject x = (GameObject)GameObject.Instantiate(goodGrid.transform.Find("Num").gameObject);
            x.name = lotteryItem.m_roleName;
            x.transform.parent = goodGrid.transform;
            x.transform.localRotation = Quaternion.identity;
            x.transform.localPosition = new Vector3(32, 0, 0);
            x.transform.localScale = Vector3.one;
            UILabel lab = x.transform.GetComponent<UILabel>();
            if (lab != null)
            {
                lab.text = TextManager.GetText_S(TextDef.checkIn_sevenGot);
            }
            goodGrid.transform.Find("Icon").GetComponent<UISprite>().color = Color.gray;
        }
        // With a divine row, a reward grid is shown. Otherwise the grid is shown only when
        // Need_onboard is above zero. Without a row, the grid stays active as set earlier.
        if (cfgdivine != null)
        {
            if (isReward)
            {
                goodGrid.gameObject.SetActive(isReward);
            }
            else
            {
                bool showDesc = cfgdivine.Need_onboard > 0 ? true : false;
                goodGrid.gameObject.SetActive(showDesc);
            }
            

            // Is_flash above zero loads the item effect synchronously under the grid and raises
            // all of its textures to depth 13.
            if (cfgdivine.Is_flash > 0)
            {
                UnityEngine.Object skin = Res.ResManager.Instance.SyncLoadUIAsset <UnityEngine.Object>("UI/Skin/ItemEffect");
                if (skin != null)
                {
                    GameObject prefab = GameObject.Instantiate(skin) as GameObject;
                    prefab.name = "effect";
                    prefab.transform.parent = goodGrid.transform;
                    prefab.transform.localPosition = Vector3.zero;
                    prefab.transform.localScale = Vector3.one;
                    prefab.transform.localRotation = Quaternion.identity;
                    UITexture[] tex = prefab.transform.GetComponentsInChildren<UITexture>(true);
                    for (int i = 0; i < tex.Length; i++)
                    {
                        tex[i].depth = 13;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Splits the seconds, for example 3725 into 1 h, 125 % 3600 / 60 = 2 min and 5 s, which shows
    /// as 01:02:05. Reaching the daily free limit zeroes m_endTime_0 after the split, and that
    /// halts OnUpdate ticking.
    /// </summary>
    private void GetCountDownTime(ulong time, ref ulong hours, ref ulong minutes, ref ulong seconds)
    {
        hours = time / 3600;
        minutes = (time % 3600) / 60;
        seconds = (time % 3600) % 60;

        bool overTime = false;
        if (m_isDiamontLettery && ForServantsPanel.DailySubType_Lottery_DiamondFreeNumber >= m_divine_freediamondlimit)
        {
            overTime = true;
            m_endTime_0 = 0;
        }
        else if (!m_isDiamontLettery && ForServantsPanel.DailySubType_Lottery_GoldFreeNumber >= m_divine_freegoldlimit)
        {
            overTime = true;
            m_endTime_0 = 0;
        }
        // time is unsigned, so this matches only zero. A free draw becomes available only when no
        // countdown remains and the daily limit is not reached.
        if (time <= 0 && !overTime)
        {
            m_isCanFreeLettery = true;
            m_CountDown_0.text = TextManager.GetText_S(TextDef.lottery_Free);
            m_needMoney_1.text = TextManager.GetText_S(TextDef.lottery_Free);
            return;
        }
        m_isCanFreeLettery = false;
        m_CountDown_0.text = "";
        m_needMoney_1.text = m_needMoney.ToString();
    }

    /// <summary>
    /// Decrements the total and borrows across the fields, for example 01:00:00 becomes 00:59:59.
    /// When all three fields are already zero, the total still drops but the label is not updated.
    /// </summary>
    private void CountDown(ref ulong time, ref ulong hours, ref ulong minutes, ref ulong seconds, UILabel textCountdown)
    {
        time--;
        if (seconds <= 0)
        {
            if (minutes <= 0)
            {
                if (hours <= 0)
                {
                    return;
                }
                hours--;
                minutes = 59;
                seconds = 59;
            }
            else
            {
                minutes--;
                seconds = 59;
            }
        }
        else
        {
            seconds--;
        }
        // Pads to two digits. A char added to a string concatenates, so 7 becomes "07".
        string hoursStr = hours < 10 ? '0' + hours.ToString() : hours.ToString();
        string minutesStr = minutes < 10 ? '0' + minutes.ToString() : minutes.ToString();
        string secondsStr = seconds < 10 ? '0' + seconds.ToString() : seconds.ToString();
        textCountdown.text = string.Format("{0}:{1}:{2}{3}", hoursStr, minutesStr, secondsStr, TextManager.GetText_S(TextDef.lottery_Free));

        // When the total reaches zero, the free draw unlocks and the timer text is replaced by the
        // free label.
        if (time <= 0)
        {
            m_isCanFreeLettery = true;
            textCountdown.text = TextManager.GetText_S(TextDef.lottery_Free);
            m_needMoney_1.text =  TextManager.GetText_S(TextDef.lottery_Free);
        }
    }

    private void OnPlayEffect()
    {
        // The container is created once and reused across draws. OnPreDestroy stops it.
        if (m_vfxCont == null)
        {
            m_vfxCont = new UniScene.VFX.BindVFXContainer();
        }
        m_vfxCont.Bind(m_playEffect);
        m_vfxCont.Play("ui/g_39", true, null, null, LayerUtils.UITop);
        // Only the second effect's id is kept. ShowLetteryResult unloads it when the results
        // appear.
        vfxId = m_vfxCont.Play("ui/g_38", true, null, null, LayerUtils.UITop);
        // The results appear after m_waitCheckTime, which is 1 s, or 0.5 s once the skip switch
        // has been clicked.
        StartCoroutine(SendMeassage(m_waitCheckTime));
    }

    private void ShowLetteryResult()
    {
        Singleton<VFXManager>.Instance.Unload(vfxId);
        // Shows only the list that matches the draw count.
        m_itemOneList.gameObject.SetActive(!m_isTenLettery);
        m_itemTenList.gameObject.SetActive(m_isTenLettery);
        if (m_isTenLettery)
        {
            //十次
            for (int i = 0; i < m_GS2U_LotteryResult.m_item.Count; i++)
            {
                if (i >= m_rewardItemList.Count)
                {
                    break;
                }
                UpdateItemGroodData(m_rewardItemList[i].transform, m_GS2U_LotteryResult.m_item[i],true);
            }
        }
        else
        {
            //单次
            UpdateItemGroodData(m_itemOneList.Find("item_0"), m_GS2U_LotteryResult.m_item[0], true);
        }
    }
    /// <summary>
    /// Clears all ten slots and the single slot. Both draw paths call this before sending, so old
    /// results disappear while the new draw runs.
    /// </summary>
    private void RemoveChild()
    {
        for (int i = 0; i < m_rewardItemList.Count; i++)
        {
            for (int j = 0; j < m_rewardItemList[i].transform.childCount; j++)
            {
                Destroy(m_rewardItemList[i].transform.GetChild(j).gameObject);
            }
        }
        Transform reward_0 = m_itemOneList.Find("item_0");
        for (int i = 0; i < reward_0.childCount; i++)
        {
            Destroy(reward_0.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Runs as a Unity coroutine, which stops if the panel's object is destroyed or deactivated
    /// during the wait.
    /// </summary>
    private IEnumerator SendMeassage(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        ShowLetteryResult();
    }

    private void SendOnceLettery()
    {
        Network.Messages.U2GS_RequestLottery msgRq = new Network.Messages.U2GS_RequestLottery();
        // Both branches mark the request free whenever m_isCanFreeLettery is set, whatever the
        // mode. The mode only decides m_isGold.
        if (m_isCanFreeLettery && !m_isDiamontLettery)
        {
            msgRq.m_isFree = true;
        }
        else if (m_isDiamontLettery && m_isCanFreeLettery)
        {
            msgRq.m_isFree = true;
        }
        else
        {
            msgRq.m_isFree = false;
        }
        msgRq.m_isGold = !m_isDiamontLettery;
        msgRq.m_number = 1;
        Network.Networker.Instance.SendMessage(msgRq);
    }
    private void SendTenLettery()
    {
        Network.Messages.U2GS_RequestLottery msgRq = new Network.Messages.U2GS_RequestLottery();
        msgRq.m_isFree = false;
        msgRq.m_isGold = !m_isDiamontLettery;
        msgRq.m_number = 10;
        Network.Networker.Instance.SendMessage(msgRq);
    }
    #endregion

    #region pay tips

    /// <summary>
    /// Clearing onClick before adding means repeated calls replace the handler instead of stacking
    /// it.
    /// </summary>
    private void AccessCheckBoxClickFunc(GameObject go, UIEventListener.VoidDelegate func)
    {
        if (go != null)
        {
            GameObject switchGo = go.transform.FindChild("Switch").gameObject;
            if (switchGo != null)
            {
                UIEventListener.Get(switchGo).onClick = null;
                if (func != null)
                {
                    UIEventListener.Get(switchGo).onClick += func;
                }
            }
        }
    }
    /// <summary>
    /// Returns 1 when checked and 0 when unchecked. It also returns 1 when the switch or toggle is
    /// not found.
    /// </summary>
    private int GetCheckBoxState(GameObject go)
    {
        if (go != null)
        {
            GameObject switchGo = go.transform.FindChild("Switch").gameObject;
            if (switchGo != null)
            {
                UIToggle toggle = switchGo.GetComponent<UIToggle>();
                if (toggle != null)
                {
                    if (toggle.value == true)
                    {
                        return 1;
                    }
                    else if (toggle.value == false)
                    {
                        return 0;
                    }
                }
            }
        }
        return 1;
    }
    #endregion

    /// <summary>
    /// The message handlers are disposed first, so late replies do not reach a closing panel. The
    /// effects, the camera (guarded because the manager may be gone) and the preview model are
    /// released after that, and the form message is sent last.
    /// </summary>
    protected override void OnPreDestroy()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        if (m_vfxCont != null)
        {
            m_vfxCont.StopAll();
            m_vfxCont = null;
        }
        if (UIManager.Instance != null)
        {
            UIManager.Instance.CloseCamera(Common.CameraType.Lottery);
        }
        if (m_model_0 != null)
        {
            m_model_0.parent = null;
            GameAssetsLoader.Unload(ref m_model_0);
        }
        Network.Messages.U2GS_OpenLotteryForm msgReq = new Network.Messages.U2GS_OpenLotteryForm();
        Network.Networker.Instance.SendMessage(msgReq);
    }

     /// <summary>
     /// Holds the two message bindings from InitMeassage until OnPreDestroy disposes them.
     /// </summary>
     private Network.NetMessageReg m_msgReg;

    #region ASSETSPATH
     private const string m_effect_0 = "VFX/ui/g_38";
     private const string m_effect_1 = "VFX/ui/g_39";
    private string m_path_0 = "Prefab/card/sc_object_75";
    private string m_path_1 = "Prefab/card/sc_object_76";
    #endregion
    #region UI RESOURCE
    private Transform m_Offset;
    private Transform m_itemOneList;
    private Transform m_itemTenList;
    private Transform m_playEffect;
    private GameObject m_SkipAnimation;
    /// <summary>
    /// The preview model that is loaded, replaced by UpdateModel and unloaded in OnPreDestroy.
    /// </summary>
    private Transform m_model_0;
    private Transform m_modelParent_0;
    private UILabel m_CountDown_0;
    private UILabel m_needMoney_1;
    private UILabel m_needMoney_0;
    private UILabel m_tips;
    private UILabel m_title_labe;
    #endregion

    #region COUNTDOWN
    /// <summary>
    /// Column 0 of the cost row, where 1 means gold and 3 means diamonds.
    /// </summary>
    private int m_moneyType;
    /// <summary>
    /// Seconds between countdown ticks. m_initTime holds the Time.time before which OnUpdate does
    /// not tick again.
    /// </summary>
    private float m_waitTime = 1;
    private float m_initTime = 0;
    /// <summary>
    /// Seconds left until the free draw. Zero stops the countdown.
    /// </summary>
    private ulong m_endTime_0 = 0;
    private ulong m_endTime_1 = 0;
    private ulong m_hours_0 = 0;
    private ulong m_minutes_0 = 0;
    private ulong m_seconds_0 = 0;
    private ulong m_hours_1 = 0;
    private ulong m_minutes_1 = 0;
    private ulong m_seconds_1 = 0;
    #endregion

    #region TEMP
    /// <summary>
    /// Set by GetCountDownTime and CountDown. It skips the cost dialog and marks the single-draw
    /// request free.
    /// </summary>
    private bool m_isCanFreeLettery = false;
    private bool m_isTenLettery = false;
    private bool m_isDiamontLettery = false;
    private bool m_isSkipAnimation = false;
    /// <summary>
    /// Single and ten-draw costs, from columns 1 and 2 of the cost row.
    /// </summary>
    private int m_needMoney;
    private int m_neeOnceMoney;
    private int m_needTensMoney;
    private int m_neeTensMoney;
    private int m_divine_freegoldlimit;
    private int m_divine_freediamondlimit;

    private GameObject m_diamond_1;
    private GameObject m_diamond_10;
    private GameObject m_gold_1;
    private GameObject m_gold_10;
    /// <summary>
    /// The last draw result, read by ShowLetteryResult after the optional effect delay.
    /// </summary>
    private Network.Messages.GS2U_LotteryResult m_GS2U_LotteryResult;
    private UniScene.VFX.BindVFXContainer m_vfxCont;
    #endregion

    #region CONST
    private int m_itemListlen = 10;
    /// <summary>
    /// The ten reward slots in name order, filled once in OnUIResLoaded.
    /// </summary>
    private List<GameObject> m_rewardItemList = new List<GameObject>();
    /// <summary>
    /// Local position given to the preview model under its parent.
    /// </summary>
    private Vector3 m_modelPos = new Vector3(50, -166.7f, 1000);
    private float m_waitCheckTime = 1f;
    #endregion
    /// <summary>
    /// Time.time before which draw clicks are ignored.
    /// </summary>
    private float m_initCheckBtnTime = 0;
    /// <summary>
    /// Id of the effect that ShowLetteryResult unloads.
    /// </summary>
    private uint vfxId;
}
