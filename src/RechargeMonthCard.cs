/*
 * Runs the month-card panel of the welfare UI. It reads the card's begin time, its end time and a
 * packed level/claim-progress word from GameSettingData, and turns them into level labels, a
 * progress bar, a days-left line and a daily reward grid; the player can claim the day's reward or
 * buy a card from it. The static RewardGetable and ShowVFX answer from the same server values
 * without an instance. Once resources load, the scene subscribes to setting signals and forces one
 * refresh, and each later change to a card setting re-runs SetupUI. Purchases go through a confirm
 * dialog and a 10-second cooldown that OnUpdate counts down.
 */
using UnityEngine;

public class RechargeMonthCard : UIScene
{
    const string textureName = "Textures/UI/QianDao_bak";

    public static void TipsEndTime(int remainday)
    {

    }

    public static bool ShowVFX()
    {
        uint data;
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardLevelAndGetPrizeDay, out data);
        // Shift binds tighter than &, so this takes the upper 16 bits of the packed word; that is
        // the same half RewardGetable and OnLevelChanged read as the level. For example,
        // 0x0002000A gives 2.
        int process = (int)data >> 16 & 0xFFFF;
        if (process == 0)
        {//暂无月卡
            // When the upper half is zero, the VFX is shown regardless of any claim state.
            return true;
        }
        
        return RewardGetable();
    }

    /// <summary>  是否有未领取的月卡奖励   /// </summary>
    public static bool RewardGetable()
    {
        // A day's reward is claimable when the days already claimed (process) fall short of the
        // days elapsed since the card began. Elapsed days are the card length minus the whole days
        // still left before the end time.
        bool ret = false;
        uint data,data1,data2;
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardBeginTime, out data);
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardEndTime, out data1);
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardLevelAndGetPrizeDay, out data2);
        // Upper 16 bits are the card level and lower 16 bits the claimed-day count; for 0x0002000A
        // that is level 2 with 10 days claimed.
        int level = (int)data2 >> 16 & 0xFFFF;
        int process = (int)data2 & 0xFFFF;
        if (level == 0)
            return false;
        uint cur = (uint)GameTime.GetCurTime;
        // Card length in whole days. A card running from begin to begin + 30*86400 gives 30.
        uint startdays = (data1 - data) / KSecPerDay;
        if (cur > data1 )
        {
            // Once the end time has passed, every unclaimed day counts as claimable.
            ret = process < startdays;
        }
        else
        {
            uint enddays = (data1-cur)/KSecPerDay;
            // Example with a 30-day card 10.5 days in: 19.5 days remain, which truncates to 19.
            // With process 10, 10+19=29<30 is claimable; with process 11, 30 is not below 30, so
            // nothing is claimable.
            ret = process + enddays < startdays;
        }

        return ret;
    }

    protected override void OnUIResLoaded()
    {
        Common.UIManager.Instance.OpenCamera(Common.CameraType.Normal);

        // Both handlers are removed in OnPreDestroy. This one only refreshes level state, while
        // the EX handler filters by setting type and also rebuilds the reward list.
        Game.Sig.Setting.slot_RecvSettingInfo += OnLevelChanged;
        Game.Sig.Setting.slot_RecvSettingInfoEX += OnLevelChangedEx;

        m_buy = rootTransform.FindChild("Buy");
        m_get = rootTransform.FindChild("Rewards/Get");
        if (m_buy)
        {
            Transform trans = m_buy.FindChild("CD");
            m_cd = trans == null ? null : trans.GetComponent<UISprite>();
            // The buy button's click goes through OnClickBuy, which returns early while m_cdTimer
            // is still counting down.
            UIEventListener.Get(m_buy.gameObject).onClick = OnClickBuy;

            // Called with the default days of 0, so this only sets the enabled look; SetupLevel
            // calls it again with real values.
            SetButton(m_buy);
        }
        if (m_get)
        {
            UIEventListener.Get(m_get.gameObject).onClick = OnClickGet;

            SetButton(m_get);
        }

        Transform t = rootTransform.FindChild("Time");
        m_time = t == null ? null : t.GetComponent<UILabel>();

        t = rootTransform.FindChild("Scroll/Desc");
        UILabel desc = t == null ? null : t.GetComponent<UILabel>();
        if (desc)
        {
            string text = Locale.TextManager.GetText_S(Locale.TextDef.recharge_month_card_desc);
            desc.text = text;
        }

        t = rootTransform.FindChild("Scroll");
        UIScrollView scroll = t == null ? null : t.GetComponent<UIScrollView>();

        // Passing one of the filtered setting types makes the handler run its full refresh once at
        // open, before any server signal arrives.
        OnLevelChangedEx(GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardEndTime);

        // InitBgPic must run after rootTransform is usable, because the texture callback and the
        // effect placement both look up children under it.
        InitBgPic();
    }

    protected override void OnPreDestroy()
    {
        // The UIManager may already be gone during teardown, so the camera is closed only if it
        // still exists.
        if (Common.UIManager.Instance != null)
        {
            Common.UIManager.Instance.CloseCamera(Common.CameraType.Normal);
        }

        // Removing the handlers added in OnUIResLoaded stops later setting signals from reaching
        // this scene after it is destroyed.
        Game.Sig.Setting.slot_RecvSettingInfo -= OnLevelChanged;
        Game.Sig.Setting.slot_RecvSettingInfoEX -= OnLevelChangedEx;
    }

    /// <summary>
    /// 设置界面
    /// </summary>
    void SetupUI()
    {
        // This must come first: it fills m_level, m_process and m_endTime, and through SetupLevel
        // also m_day and m_daysPerLevel, which SetupReward reads.
        OnLevelChanged();
        SetupReward();
    }

    void InitBgPic()
    {
        
        // The callback does not capture this instance. It looks the month card up through the
        // current WelfarePanel when the load finishes, so a panel closed in the meantime leads to
        // the texture being unloaded instead of assigned.
        TextureLoader.AsyncLoadTexture(textureName, delegate(UnityEngine.Object retObject)
        {
            Welfare.WelfarePanel panel = Common.UIManager.Instance.FindUISceneByType<Welfare.WelfarePanel>();
            RechargeMonthCard _this = panel==null?null:panel.monthCard;

            Texture2D tex = retObject as Texture2D;
            if (_this != null)
            {
                UITexture n = _this.rootTransform.FindChild("TextureBg").GetComponent<UITexture>();
                if (n != null && tex != null)
                {
                    n.mainTexture = (Texture)tex;
                }

                // 由外层统一卸载
                _this.m_dynaUsedTextures.Add(tex);
            }
            else
            {
                TextureLoader.UnloadTexture(ref tex);
            }
            _this = null;
        }, 0);

        Transform anim_trans = rootTransform.FindChild("Info/Anim");
        if (anim_trans != null)
        {
            Transform effect_trans = 
                UniScene.GameAssetsLoader.LoadModelFromFile("Prefab/card/sc_object_78");
            if (effect_trans)
            {
                GameObject effect_go = effect_trans.gameObject;
                Vector3 effect_pos = new Vector3(500, -300, 7000);
                // The effect is a 3D model, so the anchor's UI-camera position is converted into
                // the 3D camera's space before it is placed there.
                effect_pos = Common.CommonHelper.UIHelps.GetPositionFromUICameraTo3DCamera(anim_trans.position);
                // The layer is set on the whole hierarchy so that the camera rendering the UIRole
                // layer draws every child of the model.
                ModifyModelLayer(effect_go.transform, LayerMask.NameToLayer("UIRole"));
                effect_go.name = "effect";
                effect_trans.parent = anim_trans;
                effect_trans.position = effect_pos;
                effect_trans.localScale = Vector3.one;
                effect_trans.localRotation = Quaternion.identity;

                // Keeping the transform lets OnUpdate spin the effect each frame.
                m_eff = effect_trans;
            }
        }
    }

    /// <summary>
    /// Depth-first recursion that assigns the layer to trans and to every descendant; a null
    /// transform simply stops that branch.
    /// </summary>
    void ModifyModelLayer(Transform trans, int layer)
    {
        if (trans != null)
        {
            trans.gameObject.layer = layer;
            for (int i = 0; i < trans.childCount; ++i)
            {
                ModifyModelLayer(trans.GetChild(i), layer);
            }
        }
    }

    void OnLevelChangedEx(GameSettingData.GameSettingType type)
    {
        // Only the three card values and the month-welfare hide flag trigger a refresh; all other
        // setting types are ignored.
        if (type == GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardLevelAndGetPrizeDay
            || type == GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardBeginTime
            || type == GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardEndTime
            || type == GameSettingData.GameSettingType.GlobalBitVarReadOnly_Hide_MonWelfare)
        {
            Common.ULogFile.sharedInstance.Log("RMC_OnLevelChangedEx " + type);
            // The welfare manager's daily info for the month card is refreshed before this panel
            // redraws.
            Singleton<Welfare.WelfareManager>.Instance.ChangeDailyInfo(Welfare.WelfareType.MonthCard);
            SetupUI();
        }
    }
    void OnLevelChanged()
    {
        uint start;
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardBeginTime, out start);
        m_startTime = start;
        uint end;
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardEndTime, out end);
        m_endTime = end;
        uint data;
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardLevelAndGetPrizeDay, out data);
        // Same packing as in RewardGetable: the upper 16 bits go to m_level and the lower 16 bits
        // to m_process.
        int level = (int)data >> 16 & 0xFFFF;
        int process = (int)data & 0xFFFF;
        m_level = level;
        m_process = process;

        SetupLevel();
    }

    void SetupLevel()
    {
        // m_daysPerLevel starts at 30 and only grows, so it is never zero, and the divisions and
        // modulo below cannot divide by zero.
        if (m_process > m_daysPerLevel)
        {
            // 使用当前领取进度统计月卡天数
            m_daysPerLevel = m_process;
        }

        {
            Transform t = rootTransform.FindChild("Level/LVFrom");
            UILabel label = t == null ? null : t.GetComponent<UILabel>();
            if (label)
            {
                label.text = m_level + Locale.TextManager.GetText_S(Locale.TextDef.level);
            }
        }
        {
            Transform t = rootTransform.FindChild("Level/LVTo");
            UILabel label = t == null ? null : t.GetComponent<UILabel>();
            if (label)
            {
                // The target label always shows the next level up, m_level + 1.
                label.text = (m_level + 1) + Locale.TextManager.GetText_S(Locale.TextDef.level);
            }
        }
        {
            Transform t = rootTransform.FindChild("Level/Progress/Val");
            UILabel label = t == null ? null : t.GetComponent<UILabel>();
            if (label)
            {
                label.text = m_process + "/" + m_daysPerLevel;
            }
        }
        {
            Transform t = rootTransform.FindChild("Level/Progress/Bar");
            UISprite sprite = t == null ? null : t.GetComponent<UISprite>();
            if (sprite)
            {
                // Fraction of the level completed; 10 of 30 days fills a third of the bar.
                sprite.fillAmount = (float)m_process / m_daysPerLevel;
            }
        }
        {
            Transform t = rootTransform.FindChild("Time");
            UILabel label = t == null ? null : t.GetComponent<UILabel>();
            int cur = (int)GameTime.GetCurTime;
            // uint minus int is computed as long, then cast to int and divided. An end time
            // already past therefore gives a negative count, which the next line clamps to 0.
            int remainday = (int)(m_endTime - cur) / KSecPerDay;

            remainday = remainday >= 0 ? remainday : 0;
            if (remainday > 0)
            {
                // This maps remaining days onto a day index within the current period. With 30
                // days per level, 20 left gives day 10, 30 left gives day 30 (30 - 0), and 45 left
                // gives day 15.
                m_day = m_daysPerLevel - remainday % m_daysPerLevel;
            }
            else
            {
                m_day = 0;
            }

            Common.ULogFile.sharedInstance.Log("cur = " + cur + " endTime = " + m_endTime + " remainday = " + remainday + " remainHour = " + (int)((m_endTime-m_startTime)%KSecPerDay/3600));
            if (label)
            {
                string text = "";
                // An owned card with no whole day left shows the timeout text, and in every other
                // case the remaining-days count is formatted in. The label itself is hidden when
                // there is no card.
                if (remainday == 0 && m_level > 0)
                {
                    text = Locale.TextManager.GetText_S(Locale.TextDef.recharge_monthcard_reward_timeout);
                }
                else
                {
                    text = Locale.TextManager.GetText_S(Locale.TextDef.recharge_reward_monthcard_end_time);
                    text = string.Format(text, remainday);
                }
                label.gameObject.SetActive(m_level > 0);
                label.text = text;
            }

            // Buy is shown when there is no card, or when every day of the period has been claimed
            // and nothing remains to collect.
            bool active = m_level == 0 || (m_process == m_daysPerLevel && !RewardGetable());
            m_get.gameObject.SetActive(!active);
            m_get.parent.FindChild("Geted").gameObject.SetActive(!active);
            m_buy.gameObject.SetActive(active);

            Transform[] bnts = new Transform[2] { m_get, m_buy };
            foreach (Transform bnt in bnts)
            {
                t = bnt;
                // SetButton runs after the lines above and sets the visibility of m_get and its
                // Geted sibling again from RewardGetable, so its result is what finally stands for
                // those two.
                SetButton(t, m_daysPerLevel, remainday);
            }
        }
        
    }

    void SetButton(Transform trans, int days = 0, int remainday = 0)
    {
        if (days > 0)
        {
            remainday %= days;
        }
        if (trans)
        {
            bool active = false;
            // Buy always stays clickable, while Get is enabled only while a reward is unclaimed.
            if (trans == m_buy)
            {
                active = true;
            }
            else
            {
                active = RewardGetable();
            }
            
            UIButtonColor color = trans.GetComponent<UIButtonColor>();
            if (color)
            {
                color.enabled = active;
            }
            BoxCollider collider = trans.GetComponent<BoxCollider>();
            if (collider)
            {
                // Turning off the collider is what stops clicks; the color changes only make the
                // disabled state visible.
                collider.enabled = active;
            }

            UISprite sp = trans.GetComponent<UISprite>();
            if (sp != null)
            {
                sp.color = active ? Color.white : Color.gray;
            }

            UILabel label = trans.FindChild("Text").GetComponent<UILabel>();
            if (label)
            {
                label.color = active ? Color.white : Color.gray;
            }

            if (m_get == trans)
            {
                // Geted appears only for an owned card that has nothing to claim. With no card,
                // both Get and Geted are hidden.
                bool geted = !active && m_level > 0;
                trans.gameObject.SetActive(active);
                Transform gettedTrans = trans.parent.FindChild("Geted");
                if (gettedTrans)
                {
                    gettedTrans.gameObject.SetActive(geted);
                }
            }
        }
    }

    void SetupReward()
    {
        // With no card, level 1 rewards are shown as a preview.
        Database.CfgMonthCard month_card = Database.CfgMonthCard.Get(m_level == 0 ? 1 : m_level);
        if (month_card != null)
        {
            // 首日
            {
                int total = 0;
                Transform descTrans = rootTransform.FindChild("Info/FirstDay/Desc");
                UILabel t = descTrans == null ? null : descTrans.GetComponent<UILabel>();
                // 领取信息
                Database.CfgMonthCard.Reward[] rewards = month_card.GetReward(1);
                Database.Cfgitem config = Database.Cfgitem.GetFromDict(rewards[0].id);
                if (t != null && config != null)
                {
                    // The diamonds an item grants are taken as its useParam2 multiplied by the
                    // reward count.
                    int calcRewardDiamondByRule = config.useParam2 * rewards[0].param;
                    total += calcRewardDiamondByRule;
                    t.text = calcRewardDiamondByRule + Locale.TextManager.GetText_S(Locale.TextDef.role_diamond);
                }

                descTrans = rootTransform.FindChild("Info/OtherDay/Desc");
                t = descTrans == null ? null : descTrans.GetComponent<UILabel>();
                // 领取信息
                rewards = month_card.GetReward(2);
                config = Database.Cfgitem.GetFromDict(rewards[0].id);
                if (t != null && config != null)
                {
                    int rewardDiamondByrule = config.useParam2 * rewards[0].param;
                    t.text = rewardDiamondByrule + Locale.TextManager.GetText_S(Locale.TextDef.role_diamond);
                    // Total = first day plus every other day. With 300 on the first day, 100 on
                    // each other day and 30 days, that is 300 + 100*29 = 3200.
                    total += rewardDiamondByrule * (m_daysPerLevel - 1);
                }

                // 统计信息
                descTrans = rootTransform.FindChild("Info/Total/Desc");
                t = descTrans == null ? null : descTrans.GetComponent<UILabel>();
                if (t != null)
                {
                    t.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.total_reward_diamond), total);
                }
            }

            // An owned card whose day index came out 0 (no whole day left) shows the last day's
            // rewards.
            int day = m_level > 0 && m_day == 0 ? m_daysPerLevel : m_day;

            // 领取信息
            Database.CfgMonthCard.Reward[] gift = month_card.GetReward(day);

            // 每日领取奖励
            Transform rewardGrid = rootTransform.FindChild("Rewards/List/Grid");
            int index = 0; // 计算格子索引
            PelnoTra.LocalPlayer player = WorldState.activeScene.GetLocalPlayer();
            int career = (int)player.GetProp_Career();
            if (rewardGrid != null && gift != null)
            {
                for(int i=0;i<gift.Length;i++)
                {
                    // A carrer of 0 means every career receives the entry; any other value must
                    // match the local player's career.
                    if (gift[i].carrer != 0 && gift[i].carrer != career)
                    {
                        continue;
                    }
                    Database.Cfgitem config = null;
                    Database.Cfgequipment configequip = null;
                    // Ids below 30000 are looked up in the item table and all others in the
                    // equipment table.
                    bool isitem = gift[i].id < 30000;
                    if (isitem)
                        config = Database.Cfgitem.GetFromDict(gift[i].id);
                    else
                        configequip = Database.Cfgequipment.GetFromDict(gift[i].id);
                    GoodGrid grid = null;
                    // Existing grid children are reused by position. New ones are created only
                    // when the list is longer than any earlier one, and get this grid's transform
                    // and layer.
                    if (rewardGrid.childCount > index)
                    {
                        grid = rewardGrid.GetChild(index).GetComponent<GoodGrid>();
                        grid.gameObject.SetActive(true);
                        if (isitem)
                            grid.Set(config,gift[i].param);
                        else
                            grid.Set(configequip, gift[i].param);
                        grid.gameObject.name = gift[i].id.ToString();
                    }
                    else
                    {
                        if (isitem)
                           grid = GoodGrid.Create(config, gift[i].param);
                        else
                            grid = GoodGrid.Create(configequip, gift[i].param);
                        grid.gameObject.name = gift[i].id.ToString();
                        Transform trans = grid.transform;
                        trans.parent = rewardGrid.transform;
                        trans.localPosition = Vector3.zero;
                        trans.localRotation = Quaternion.identity;
                        trans.localScale = Vector3.one;
                        grid.gameObject.layer = rewardGrid.gameObject.layer;
                    }

                    grid.SetEffect("VFX/ui/g_37");
                    // index counts only the entries actually shown, so skipped career entries
                    // leave no gaps.
                    index++;                    
                }
            }

            if (rewardGrid != null)
            {
                // Children left over from a longer earlier list are hidden rather than destroyed,
                // so they can be reused next time.
                for (int j = index; j < rewardGrid.childCount; j++)
                {
                    rewardGrid.GetChild(j).gameObject.SetActive(false);
                }
            }

            UIGrid uiGrid = rewardGrid.GetComponent<UIGrid>();
            UIScrollView scrollView = rewardGrid.parent.GetComponent<UIScrollView>();
            if (uiGrid)
            {
                // repositionNow makes the grid lay out its children again, and the scroll view is
                // reset to its start to match.
                uiGrid.repositionNow = true;
            }
            if (scrollView)
            {
                scrollView.ResetPosition();
            }
        }
    }

    void OnClickGet(GameObject go)
    {
        Network.Messages.U2GS_MonthCardGettingEvent msg = new Network.Messages.U2GS_MonthCardGettingEvent();
        // Sends the claim request, whose type value is 3. The panel updates only when the server
        // answers with new setting values.
        msg.m_type = 3;
        Network.Networker.Instance.SendMessage(msg);

        int passTime = (int)m_endTime - (int)GameTime.GetCurTime;
        // With less than a day left and a day index of 0, the player is also offered a renewal.
        // Both values are still those from before the claim reply.
        if (passTime < KSecPerDay && m_day == 0)
        {
            ButtonInformation _b1 = new ButtonInformation();
            ButtonInformation _b2 = new ButtonInformation();
            _b2.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
            _b1.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.characters_countdown1);
            _b1.buttonDelegate = (go1) =>
            {
                Database.Cfgcost c = Database.Cfgcost.Get(KMonthCardCostID);


                Network.Messages.U2GS_Buy4System msg1 = new Network.Messages.U2GS_Buy4System();
                // When the cost row is missing, the constant id is sent as the cost id.
                msg1.m_costID = (uint)(c == null ? KMonthCardCostID : c.id);
                msg1.m_number = 1;//个数
                Network.Networker.Instance.SendMessage(msg1);
            };
            string text = Locale.TextManager.GetText_S(Locale.TextDef.recharge_activity_monthcard_end_time);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, text, _b1, _b2, 0, MsgPriority.Low, true);
        }
    }

    void OnClickBuy(GameObject go)
    {
        Common.ULogFile.sharedInstance.Log("RMC_OnClickBuy ");
        // This blocks a repeat purchase for KBuyCD seconds after a confirmed one.
        if (m_cdTimer > 0)
        {
            return;
        }
        
        PelnoTra.LocalPlayer p = WorldState.activeScene.GetLocalPlayer();
        Database.Cfgcost c = Database.Cfgcost.Get(KMonthCardCostID);
        // A missing cost row makes the price 0, so the affordable branch is taken.
        int cost_diamond = c == null ? 0 : c.diamond;
        int has_diamond = p.props.GetBaseProp<int>(RolebaseAttribute.Diamond);
        ButtonInformation _b1 = new ButtonInformation();
        ButtonInformation _b2 = new ButtonInformation();
        _b2.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
        string text = "";
        if (cost_diamond <= has_diamond)
        {
            _b1.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
            _b1.buttonDelegate = (go1) =>
                {
                    // The cooldown starts only when the player confirms; cancelling leaves the buy
                    // button free.
                    m_cdTimer = KBuyCD;
                    Network.Messages.U2GS_Buy4System msg = new Network.Messages.U2GS_Buy4System();
                    msg.m_costID = (uint)(c == null ? KMonthCardCostID : c.id);
                    msg.m_number = 1;//个数
                    Network.Networker.Instance.SendMessage(msg);
                    Common.ULogFile.sharedInstance.Log("RMC_U2GS_Buy4System ");
                };
            text = Locale.TextManager.GetText_S(Locale.TextDef.recharge_monthcard_buy_confirm);
            text = string.Format(text, cost_diamond);
        }
        else
        {
            _b1.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.recharge);
            _b1.buttonDelegate = (go1) =>
                {
                    // When the player lacks diamonds, the button opens a cash recharge instead of
                    // sending a purchase.
                    RechargeData.RequstBuy("", TRechargeType.cash, true);
                };
            text = Locale.TextManager.GetText_S(Locale.TextDef.recharge_monthcard_buy_diamond_not_enought);
            text = string.Format(text, cost_diamond);
        }
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, text, _b1, _b2, 0, MsgPriority.Low, true);
    }

    public override void OnUpdate()
    {
        if (m_eff != null)
        {
            // Spins the effect about Y at 20 degrees per second.
            m_ry += Time.deltaTime * 20f;
            m_eff.localRotation = Quaternion.Euler(new Vector3(0, m_ry, 0));
        }

        if (m_cd != null && m_cdTimer > 0)
        {
            m_cdTimer -= Time.deltaTime;
            if (m_cdTimer <= 0)
            {
                m_cd.fillAmount = 0;
            }
            else
            {
                // The CD sprite shows the fraction of the cooldown still left; 4 of 10 seconds
                // fills it to 0.4.
                float p = m_cdTimer / KBuyCD;
                m_cd.fillAmount = p;
            }
        }
    }

    UILabel m_time;
    /// <summary>
    /// Stays at 1 until OnLevelChanged overwrites it with the server's upper 16 bits.
    /// </summary>
    int m_level = 1;
    int m_process = 0;

    /// <summary>
    /// Day index within the current period, computed in SetupLevel and used to choose which day's
    /// rewards SetupReward lists.
    /// </summary>
    int m_day = 1;
    /// <summary>
    /// Period length used for the progress bar, the total-diamond sum and the day index. SetupLevel
    /// raises it to m_process when that is larger.
    /// </summary>
    int m_daysPerLevel = 30;
    uint m_startTime = 0;
    uint m_endTime = 0;


    /// <summary>
    /// 月卡使用的元宝配置ID
    /// </summary>
    const int KMonthCardCostID = 1;
    /// <summary>
    /// 用于计算还有多少时间
    /// </summary>
    const int KSecPerDay = 86400;
    /// <summary>
    /// 冷却时间
    /// </summary>
    const float KBuyCD = 10f;

    /// <summary>
    /// Seconds left before another purchase is allowed; set to KBuyCD on confirm and counted down
    /// in OnUpdate.
    /// </summary>
    float m_cdTimer = 0f;
    Transform m_buy;
    Transform m_get;
    Transform m_eff;
    UISprite m_cd;
    /// <summary>
    /// Accumulated Y rotation of the effect, in degrees.
    /// </summary>
    float m_ry = 0f;
}
