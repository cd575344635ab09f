/*
 * Builds and maintains a scrolling list of cumulative-recharge reward tiers, one row per
 * CfgRechargeAccumulation entry, showing the player's accumulated charge total and a claim button
 * per row. Awake subscribes to setting-change signals and starts SetupUI, which fills rows a few
 * per frame and starts SetupRewards for each row to place its reward icons and its knight entry.
 * SetButtonGet decides each row's button state from the claimed prize level and the total.
 * OnPrizeLevelChanged reapplies that state when server data changes. SortItem then reorders the
 * rows through listNode and cellHeight. Claim clicks send network messages, and the replies come
 * back through the setting signals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Network;
using Database;
using Network.Messages;

/// <summary>
/// Expects child paths such as "panel/Total", "Recharge", "RankInfo" and "Rewards/List/Grid" under
/// its own transform; each lookup is null-checked before use except in SortItem and SetButtonGet.
/// </summary>
public class RechargeCamulative : MonoBehaviour
{
    /// <summary>
    /// Label showing the accumulated charge total; stays null if "panel/Total" is absent, and every
    /// write checks it first.
    /// </summary>
    private UILabel m_total;
    private bool m_isSetupUI;

    /// <summary>
    /// Handlers are added here and removed in OnDestroy, so the signals never keep calling a
    /// destroyed component. The first total is written as plain text; SetupUI later rewrites it
    /// with colour markup.
    /// </summary>
    void Awake()
    {
        Game.Sig.Setting.slot_RecvSettingInfo += OnPrizeLevelChanged;
        Game.Sig.Setting.slot_RecvSettingInfoEX += OnPrizeLevelChangedEx;
        Transform tran = transform.FindChild("panel/Total");
        m_total = tran == null ? null : tran.GetComponent<UILabel>();
        uint total = 0;
        // If the lookup fails, total stays 0 and the label shows "0".
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)GameSetting_PlayerVarReadOnly.Player_AccCharge, out total);
        if (m_total)
            m_total.text = total.ToString();

        tran = transform.FindChild("Recharge");
        if (tran)
            UIEventListener.Get(tran.gameObject).onClick = OnClickRecharge;

        tran = transform.FindChild("RankInfo");
        if (tran)
            UIEventListener.Get(tran.gameObject).onClick = (GameObject _go) =>
            {
                VipPanel.Open();
            };

        // The coroutine runs on a shared host object rather than on this component, so
        // StartCoroutine on this component's state does not govern it; it checks itself whether
        // the panel still exists.
        Common.Root.coro.StartCoroutine(SetupUI());
    }

    private void OnDestroy()
    {
        Game.Sig.Setting.slot_RecvSettingInfo -= OnPrizeLevelChanged;
        Game.Sig.Setting.slot_RecvSettingInfoEX -= OnPrizeLevelChangedEx;
    }

    /// <summary>
    /// Fills the rows in stages and stops whenever the RechargeActivityPanel can no longer be
    /// found, so work ends once that panel is closed.
    /// </summary>
    IEnumerator SetupUI()
    {
        RechargeActivityPanel np = Common.UIManager.Instance.FindUISceneByType<RechargeActivityPanel>();
        if (np == null)
            yield break;

        uint total = 0;
        if (Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)GameSetting_PlayerVarReadOnly.Player_AccCharge, out total))
        {
            if (m_total)
                m_total.text = "[00ff00]" + total + "[-]";
        }

        uint grade = 0;
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)GameSetting_PlayerVarReadOnly.Player_AccChargePrizeLevel, out grade);
        // Only the low 16 bits of the stored grade are the claimed level; for example 0x00020003
        // gives level 3.
        int level = (int)(grade & 0xffff);

        Transform trans = transform.FindChild("Rewards/List/Grid");
        UIGrid grid = trans == null ? null : trans.GetComponent<UIGrid>();
        // The first existing grid child serves as the template for rows beyond those already in
        // the hierarchy.
        Transform child = trans == null ? null : trans.GetChild(0);
        GameObject prefab = child == null ? null : child.gameObject;
        if (grid)
        {
            // The grid stays hidden while rows are built and repositioned, and is shown again only
            // after the panel is active.
            trans.gameObject.SetActive(false);
            UIScrollView view = trans.parent.GetComponent<UIScrollView>();
            var configs = CfgRechargeAccumulation.GetAll();
            for (int i = 0; i < configs.Length; ++i)
            {
                // Yields at i = 0, 5, 10 and so on, spreading row creation across frames; a short
                // delay also follows every row.
                if (i % 5 == 0)
                {
                    yield return new WaitForEndOfFrame();
                }
                GameObject go = null;
                // Existing children are reused in index order; only the extra rows are cloned from
                // the template.
                if (i < trans.childCount)
                {
                    go = trans.GetChild(i).gameObject;
                }
                else
                {
                    go = NGUITools.AddChild(trans.gameObject, prefab);
                }
                // listNode collects every row so that SortItem can order them later.
                listNode.Add(go.transform);
                StartCoroutine(SetupRewards(go, configs[i], Cfgknighted_level.Get(configs[i].id), level, total));

                yield return new WaitForSeconds(0.01f);
                np = Common.UIManager.Instance.FindUISceneByType<RechargeActivityPanel>();
                if (np == null)
                    yield break;
                grid.repositionNow = true;
                if (view)
                    view.ResetPosition();
            }

            //下一帧 设置面板是否被激活（默认为false）
            while (!gameObject.activeSelf)
            {
                yield return new WaitForEndOfFrame();
            }
            np = Common.UIManager.Instance.FindUISceneByType<RechargeActivityPanel>();
            if (np == null)
                yield break;

            trans.gameObject.SetActive(true);
            grid.repositionNow = true;
            if (view)
                view.ResetPosition();

            // The cell height is kept before the UIGrid is destroyed. From then on SortItem sets
            // every row position by hand, and no grid reposition can override it. If no grid was
            // found, cellHeight stays 0 and every row is placed at y = 0.
            cellHeight = grid.cellHeight;
            DestroyImmediate(grid);
        }
        SortItem();
    }

    /// <summary>
    /// Fills one row: the required diamond text, the claim button, the career-filtered reward icons
    /// and finally the knight entry.
    /// </summary>
    IEnumerator SetupRewards(GameObject go, CfgRechargeAccumulation config, Cfgknighted_level knight, int level, uint total)
    {
        RechargeActivityPanel np = Common.UIManager.Instance.FindUISceneByType<RechargeActivityPanel>();
        if (np == null)
            yield break;

        bool isGeted = false;
        if (go != null && config != null)
        {
            Transform child = go.transform.FindChild("Text");
            UILabel label = child == null ? null : child.GetComponent<UILabel>();
            if (label)
            {
                string content = Locale.TextManager.GetText_S(Locale.TextDef.recharge_reward_camulative_need);
                content = string.Format(content, "[ffff00]" + config.diamond + "[-]");
                label.text = content;
            }

            child = go.transform.FindChild("Get");
            UIEventListener listener = child == null ? null : UIEventListener.Get(child.gameObject);
            if (listener)
            {
                // The tier id goes on the button's listener; OnClickGet, SetButtonGet and
                // CompareInfo all read it back from there.
                listener.parameter = config.id;
                listener.onClick = OnClickGet;
                isGeted = SetButtonGet(child, level, total, false);
            }

            // Polls for the active scene every second, then for the local player every two
            // seconds, because the career filter below needs the player's career.
            PelnoTra.Scene scene = WorldState.activeScene;
            while (scene == null)
            {
                yield return new WaitForSeconds(1f);
                scene = WorldState.activeScene;
            }
            PelnoTra.LocalPlayer player = scene.GetLocalPlayer();
            while (player == null)
            {
                yield return new WaitForSeconds(2f);
                player = scene.GetLocalPlayer();
            }
            int career = (int)player.GetProp_Career();

            child = go.transform.FindChild("List/Grid");
            Reward[] rewards = config.reward;
            int idx = 0;
            if (child)
            {
                for (int i = 0; rewards != null && i < rewards.Length; ++i)
                {
                    // A reward with career 0 is shown to everyone; any other value is shown only
                    // to a player of that career.
                    if (rewards[i].carrer == 0 || rewards[i].carrer == career)
                    {
                        // idx counts placed icons, so slots stay packed even when rewards are
                        // skipped. The highlight effect appears only on an unclaimed tier whose
                        // reward is flagged for it.
                        if (SetupGrid(child, idx, rewards[i].id, rewards[i].param, !isGeted && rewards[i].effect)) idx++;
                        np = Common.UIManager.Instance.FindUISceneByType<RechargeActivityPanel>();
                        if (np == null)
                            yield break;

                        UIGrid grid = child.GetComponent<UIGrid>();
                        if (grid) grid.repositionNow = true;
                    }
                }
                SetupKnight(child, knight, isGeted);
            }
        }
    }

    /// <summary>
    /// Adds or reuses a "knight" cell (with an "icon" child) in the reward grid. It gives the cell
    /// an 84x84 framed sprite, a collider matching that size, and a click handler that opens the
    /// knight panel for knight.id.
    /// </summary>
    private void SetupKnight(Transform trans, Cfgknighted_level knight, bool isGeted)
    {
        if (trans != null && knight != null)
        {
            GameObject go = null;
            Transform child = trans.FindChild("knight");
            if (child == null)
            {
                go = NGUITools.AddChild(trans.gameObject);
                go.name = "knight";
                GameObject icon = NGUITools.AddChild(go);
                icon.name = "icon";
            }
            else
            {
                go = child.gameObject;
            }
            UISprite sprite = NGUITools.AddMissingComponent<UISprite>(go);
            UIResourPath.SetAllSprite(ResourceType.Public, sprite, "Grid");
            sprite.type = UIBasicSprite.Type.Sliced;
            sprite.depth = 1;
            sprite.width = 84;
            sprite.height = 84;
            BoxCollider collider = NGUITools.AddMissingComponent<BoxCollider>(go);
            // The collider follows the sprite size so the clickable area matches the frame.
            collider.size = new Vector3(sprite.width, sprite.height);

            UIEventListener listener = NGUITools.AddMissingComponent<UIEventListener>(go);
            listener.parameter = knight.id;
            listener.onClick = OnClickKnight;

            NGUITools.AddMissingComponent<UIButtonColor>(go);
            NGUITools.AddMissingComponent<UIDragScrollView>(go);

            GameObject show = go.transform.FindChild("icon").gameObject;
            UISprite spt = NGUITools.AddMissingComponent<UISprite>(show);
            // When sprite data is found, the icon takes its native size; otherwise it keeps
            // whatever size it already had.
            UISpriteData id = UIResourPath.SetAllSprite(ResourceType.Item, spt, "item_" + knight.icon);
            if (id != null)
            {
                spt.width = id.width;
                spt.height = id.height;
            }
            spt.depth = 2;

            Transform effectObj = go.transform.FindChild("effect");
            // The effect prefab is loaded and attached only once per cell, and only for an
            // unclaimed tier whose knight entry has is_effect set.
            if (!isGeted && effectObj == null && knight.is_effect != 0)
            {
                UnityEngine.Object res = Res.ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>("UI/Skin/ItemEffect");
                if (res != null)
                {
                    GameObject effect = UnityEngine.Object.Instantiate(res) as GameObject;
                    effect.name = "effect";
                    effect.transform.parent = go.transform;
                    effect.transform.localPosition = Vector3.zero;
                    effect.transform.localScale = Vector3.one;
                    effect.transform.localRotation = Quaternion.identity;
                    effectObj = effect.transform;

                    UITexture[] textures = effect.transform.GetComponentsInChildren<UITexture>(true);
                    foreach (UITexture t in textures)
                    {
                        // Depth 5 draws the effect above the frame (depth 1) and the icon (depth
                        // 2).
                        t.depth = 5;
                    }
                }
            }
            // An existing effect is shown or hidden by is_effect alone, regardless of claim state.
            if (effectObj)
                effectObj.gameObject.SetActive(knight.is_effect != 0);
        }
    }

    /// <summary>
    /// Puts reward id into slot idx of parent, reusing that child's GoodGrid if it exists or
    /// creating and attaching a new one. Ids below 30000 are looked up as items and all others as
    /// equipment. Returns false only when parent is null.
    /// </summary>
    private bool SetupGrid(Transform parent, int idx, int id, int param, bool effect)
    {
        if (parent == null) return false;
        Cfgitem item = null;
        Cfgequipment equip = null;
        bool isItem = id < 30000;
        if (isItem)
            item = Cfgitem.GetFromDict(id);
        else
            equip = Cfgequipment.GetFromDict(id);

        GoodGrid grid = null;
        if (parent.childCount > idx)
        {
            grid = parent.GetChild(idx).GetComponent<GoodGrid>();
            if (isItem)
                grid.Set(item, param);
            else
                grid.Set(equip, param);
            grid.gameObject.name = id.ToString();
        }
        else
        {
            if (isItem)
                grid = GoodGrid.Create(item, param);
            else
                grid = GoodGrid.Create(equip, param);

            grid.gameObject.name = id.ToString();
            Transform regiest = grid.transform;
            // A newly created cell gets a reset local transform and its parent's layer, so it
            // renders and scales like the rows already in place.
            regiest.parent = parent.transform;
            regiest.localPosition = Vector3.zero;
            regiest.localRotation = Quaternion.identity;
            regiest.localScale = Vector3.one;
            grid.gameObject.layer = parent.gameObject.layer;
        }
        grid.OnClick = OnClickItem;
        // An empty path is passed to turn off the effect.
        grid.SetEffect(effect ? "UI/Skin/ItemEffect" : "");
        return true;
    }

    /// <summary>
    /// Claims tier id and also requests every VIP reward level above the current claimed level, up
    /// to that id. For example, with claimed level 2 and id 5, it sends requests for levels 3, 4
    /// and 5.
    /// </summary>
    void OnClickGet(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener)
        {
            int id = (int)listener.parameter;
            U2GS_RechargeGettingEvent msg = new U2GS_RechargeGettingEvent();
            msg.m_type = (uint)TRechargeType.cash;
            msg.m_grade = (uint)id;
            Networker.Instance.SendMessage(msg);

            //领取直充时同时领取vip礼包
            uint vipGrade = 0;
            Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)GameSetting_PlayerVarReadOnly.Player_AccChargePrizeLevel, out vipGrade);
            int vipLevel = (int)(vipGrade & 0xffff);
            for (int i = vipLevel + 1; i <= id; ++i)
            {
                U2GS_GetVipReward msgVip = new U2GS_GetVipReward();
                msgVip.m_vipLevel = (short)i;
                Networker.Instance.SendMessage(msgVip);
            }
        }
    }

    /// <summary>
    /// Shown for tiers that cannot yet be claimed; confirming opens the cash recharge purchase
    /// flow.
    /// </summary>
    void OnClickUnGeteable(GameObject go)
    {
        ButtonInformation cancelInfo = new ButtonInformation();
        cancelInfo.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();

        ButtonInformation confirmInfo = new ButtonInformation();
        confirmInfo.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
        confirmInfo.buttonDelegate = (GameObject o) =>
        {
            RechargeData.RequstBuy(string.Empty, TRechargeType.cash, true);
        };

        string text = Locale.TextManager.GetText_S(Locale.TextDef.recharge_reward_not_enougth_recharge_confirm);
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, text, confirmInfo, cancelInfo, 0, MsgPriority.Low, true, true);
    }

    void OnClickRecharge(GameObject go)
    {
        RechargeData.RequstBuy(string.Empty, TRechargeType.cash, true);
    }

    /// <summary>
    /// Reacts only to changes in the claimed prize level or the charge total; after refreshing this
    /// list it also refreshes the panel's claim-all state.
    /// </summary>
    private void OnPrizeLevelChangedEx(GameSettingData.GameSettingType type)
    {
        if (type == GameSettingData.GameSettingType.PlayerVarReadOnly_GetAccChargePrizeLevel
            || type == GameSettingData.GameSettingType.PlayerVarReadOnly_AccCharge)
        {
            OnPrizeLevelChanged();
            RechargeActivityPanel.RefreshGetAll();
        }
    }

    /// <summary>
    /// Rereads total and level, updates every row's button, and turns off the reward and knight
    /// effects on claimed rows. It then re-sorts the rows and refreshes the panel's page indicator.
    /// </summary>
    private void OnPrizeLevelChanged()
    {
        uint total = 0;
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)GameSetting_PlayerVarReadOnly.Player_AccCharge, out total);
        if (m_total)
            m_total.text = "[00ff00]" + total + "[-]";

        uint grade = 0;
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)GameSetting_PlayerVarReadOnly.Player_AccChargePrizeLevel, out grade);
        int level = (int)(grade & 0xffff);
        Transform trans = transform.FindChild("Rewards/List/Grid");
        if (trans)
        {
            for (int idx = 0; idx < trans.childCount; ++idx)
            {
                Transform child = trans.GetChild(idx);
                Transform get = child.FindChild("Get");
                bool ret = SetButtonGet(get, level, total, false);
                if (ret)
                {
                    GoodGrid[] grids = child.GetComponentsInChildren<GoodGrid>();
                    for (int j = 0; j < grids.Length; ++j)
                        grids[j].DisableEffect();

                    Transform prenticeEffect = child.FindChild("List/Grid/knight/effect");
                    if (prenticeEffect)
                        prenticeEffect.gameObject.SetActive(false);
                }
            }
        }

        SortItem();

        //刷新总红点
        RechargeActivityPanel np = Common.UIManager.Instance.FindUISceneByType<RechargeActivityPanel>();
        np.UpdateLight(RechargeActivityPanel.TPageType.CamulativeCharge);
    }

    /// <summary>
    /// Filled by SetupUI as rows are created; SortItem reorders and positions exactly these rows.
    /// </summary>
    private List<Transform> listNode = new List<Transform>();
    private void SortItem()
    {
        // Sorts rows by tier id, with claimed rows moved after all unclaimed ones. Each row is
        // then stacked downward one cell height apart: with cellHeight 100, the third row lands at
        // y = -200.
        listNode.Sort(CompareInfo);

        for (int i = 0; i < listNode.Count; i++)
        {
            listNode[i].localPosition = new Vector3(0, -cellHeight * i, 0);
        }

        Transform tran = transform.FindChild("Rewards/List");
        UIPanel panel = tran.GetComponent<UIPanel>();
        // Marks the clipping panel dirty so it redraws the moved rows.
        if (panel)  panel.SetDirty();
    }

    private float cellHeight;

    /// <summary>
    /// Compares rows by the tier id stored on their "Get" listener, with 0 used when there is no
    /// listener. A visible "Geted" marker adds 9999999, so claimed tier 5 (10000004) sorts after
    /// unclaimed tier 12.
    /// </summary>
    int CompareInfo(Transform a, Transform b)
    {
        Transform get = a.FindChild("Get");
        UIEventListener ulA = get.GetComponent<UIEventListener>();

        int _id_A = (ulA == null ? 0 : (int)ulA.parameter);

        Transform geted = a.FindChild("Geted");
        if (geted != null && geted.gameObject.activeInHierarchy)    //已领取，永远是最后
            _id_A = 9999999 + _id_A;

        get = b.FindChild("Get");
        UIEventListener ulB = get.GetComponent<UIEventListener>();
        int _id_B = (ulB == null ? 0 : (int)ulB.parameter);

        geted = b.FindChild("Geted");
        if (geted != null && geted.gameObject.activeInHierarchy)    //已领取，永远是最后
            _id_B = 9999999 + _id_B;

        if (_id_A > _id_B)
            return 1;

        if (_id_A == _id_B)
            return 0;

        return -1;
    }

    /// <summary>
    /// Returns true when the tier stored on the button is at or below the claimed level. With
    /// isInit false, a claimed tier hides the button and shows "Geted", and an unclaimed tier keeps
    /// the button visible. With isInit true, both the button and the marker are hidden.
    /// </summary>
    private bool SetButtonGet(Transform trans, int level = 0, uint total = 0, bool isInit = true)
    {
        bool ret = false;

        if (trans)
        {
            UIEventListener listener = trans.GetComponent<UIEventListener>();
            int id = listener == null ? 0 : (int)listener.parameter;
            ret = (level >= id);
            trans.gameObject.SetActive(!ret && !isInit);
            Transform effect = trans.parent.FindChild("Geted");
            if (effect)
                effect.gameObject.SetActive(ret && !isInit);
            if (!ret && !isInit)
            {
                CfgRechargeAccumulation conf = CfgRechargeAccumulation.Get(id);
                // A tier is claimable when it has config, is above the claimed level, and its
                // diamond need is within the total. For example, level 2, tier 3, need 1000 and
                // total 1500 give a white button that claims. Otherwise the button is grey and
                // opens the recharge prompt.
                bool able = (conf != null && id > level && conf.diamond <= total);
                if (able)
                    listener.onClick = OnClickGet;
                else
                    listener.onClick = OnClickUnGeteable;
                UISprite sprite = trans.GetComponent<UISprite>();
                if (sprite)
                    sprite.color = able ? Color.white : Color.gray;

                UILabel label = trans.FindChild("Text").GetComponent<UILabel>();
                if (label)
                    label.text = Locale.TextManager.GetText_S(able ? Locale.TextDef.recharge_reward_get : Locale.TextDef.recharge_reward_geted);
            }
        }

        return ret;
    }

    /// <summary>
    /// Opens a detail view for the tapped reward cell, based on the kind of data that cell holds.
    /// Pet-potion items open a dedicated pet panel, while other items and equipment show the shared
    /// tips panel.
    /// </summary>
    private void OnClickItem(GameObject go)
    {
        if (go != null)
        {
            GoodGrid grid = go.transform.GetComponent<GoodGrid>();

            switch (grid.type)
            {
                case GoodGrid.TDataType.EDType_Item:
                    {
                        if (grid.item != null && grid.item.useType == (int)Goods.EUseType.PetPotion)    //如果是宠物专用药
                        {
                            RechargeShowPetPanel.Open(grid.item);
                        }
                        else if (grid.item != null)
                        {
                            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(grid.item.id, go, false, null, null, null, true);
                        }
                    }
                    break;

                case GoodGrid.TDataType.EDType_Equipment:
                    {
                        if (grid.equip != null)
                            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(grid.equip.ID, grid.param, false, go);
                    }
                    break;

                case GoodGrid.TDataType.EDType_GoodBaseInfo:
                    {
                        Goods.GoodsInfoBase info = grid.good;
                        Goods.ItemInfo item = info as Goods.ItemInfo;
                        Goods.EquipInfo equip = info as Goods.EquipInfo;
                        if (item != null)
                        {
                            // The tips for held goods are keyed by their uid, not by their config
                            // id.
                            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(item.m_uid, go, null, null, null, true);
                        }
                        else if (equip != null)
                        {
                            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(equip.m_uid, go, null, null, null, true);
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The knight id was stored on the listener by SetupKnight.
    /// </summary>
    void OnClickKnight(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener)
        {
            int id = (int)listener.parameter;
            KnightRewardPanel.Open(id);
        }
    }
}
