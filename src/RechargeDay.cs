/*
 * Shows a weekday's recharge-reward tiers as a scrolling list whose rows display progress toward
 * each tier's diamond target, and lets the player claim a reached tier or open the purchase flow.
 * Awake builds the list from the WelfareManager state, and SetRechargeInfo later either rebuilds
 * it when the day changes or only refreshes labels and claim states. Every build or refresh ends
 * in SortRechargeDayInfo, which reorders rows by claim state and repositions them by hand. The
 * recharge and reward fields hold the latest totals, and GetRewardType and InitRewardBtn both read
 * them to choose each row's state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Database;
using Locale;
using Network;
using Network.Messages;
using Res;
using Common;
using Welfare;

public class RechargeDay : MonoBehaviour 
{
    #region Member

    private bool isAwake = false;

    /// <summary>
    /// Null until a build succeeds, so the first SetRechargeInfo call always goes through
    /// InitRechargeInfo.
    /// </summary>
    private DayOfWeek? dayWeek = null;
    private uint recharge = 0;
    private uint reward = 0;

    private List<RechargeDayInfo> m_rechargeDayInfo = new List<RechargeDayInfo>();

    private GameObject effectitem = null;

    private UILabel titlePrompt;
    /// <summary>
    /// Row spacing for manual layout, taken from the grid's cellHeight on the first build; later
    /// builds keep that value because the grid is destroyed.
    /// </summary>
    private float cellHeight = 0.0f;
    #endregion

    #region Class
    /// <summary>
    /// Wraps one instantiated row; its button children are looked up lazily and cached on first
    /// access.
    /// </summary>
    private class RechargeDayInfo
    {
        public int id = 0;
        public int diamond = 0;
        public GameObject parentObj = null;
        private Transform m_leftTrs = null;
        private GameObject m_getedBtn = null;
        private GameObject m_cangetBtn = null;
        private GameObject m_cannotgetBtn = null;
        private UILabel m_leftInfoLab = null;
        private CheckState m_checkType = CheckState.UnCheck;
        public RechargeDayInfo(Transform trs, int id, int diamond,CheckState checkType)
        {
            this.parentObj = trs.gameObject;
            this.id = id;
            this.diamond = diamond;
            this.checkType = checkType;
        }

        private Transform leftTrs
        {
            get
            {
                if (m_leftTrs == null)
                    m_leftTrs = parentObj.transform.FindChild("LeftInfo");
                return m_leftTrs;
            }
        }
        public GameObject getedBtn
        {
            get
            {
                if (m_getedBtn == null)
                    m_getedBtn = leftTrs.FindChild("Geted").gameObject;
                return m_getedBtn;
            }
        }
        public GameObject cangetBtn
        {
            get
            {
                if (m_cangetBtn == null)
                    m_cangetBtn = leftTrs.FindChild("CanGet").gameObject;
                return m_cangetBtn;
            }
        }
        public GameObject cannotgetBtn
        {
            get
            {
                if (m_cannotgetBtn == null)
                    m_cannotgetBtn = leftTrs.FindChild("NotGet").gameObject;
                return m_cannotgetBtn;
            }
        }
        public UILabel leftInfoLab
        {
            get
            {
                if (m_leftInfoLab == null)
                    m_leftInfoLab = leftTrs.FindChild("Text").GetComponent<UILabel>();
                return m_leftInfoLab;
            }
        }
        private void SetObjActiveByType(CheckState c, bool active)
        {
            switch (c)
            {
                case CheckState.Check:
                    cangetBtn.SetActive(active);
                    break;
                case CheckState.Checked:
                    getedBtn.SetActive(active);
                    break;
                case CheckState.UnCheck:
                    cannotgetBtn.SetActive(active);
                    break;
            }
        }
        /// <summary>
        /// Toggles only when the state actually changes, hiding the old state's child and showing
        /// the new one, so exactly one of the three children stays visible.
        /// </summary>
        public CheckState checkType
        {
            get
            {
                return m_checkType;
            }
            set
            {
                if (m_checkType != value)
                {
                    SetObjActiveByType(m_checkType, false);
                    SetObjActiveByType(value, true);
                    m_checkType = value;
                }
            }
        }
    }
    #endregion

    #region Life Methods

    void Awake()
    {
        effectitem = ResManager.Instance.SyncLoadUIAsset<GameObject>("UI/Skin/ItemEffect");
        isAwake = true;

        titlePrompt = transform.FindChild("TitlePrompt").GetComponent<UILabel>();
        UIEventListener.Get(transform.FindChild("Recharge").gameObject).onClick = delegate(GameObject _go)
        {
            RechargeData.RequstBuy("", TRechargeType.cash, true);
        };
        //reward
        WelfareManager welfareMgr = Singleton<WelfareManager>.Instance;
        if (welfareMgr != null)
        {
            InitRechargeInfo(welfareMgr.dailyDay, welfareMgr.rechargeMoney, welfareMgr.getReward);
            SortRechargeDayInfo();
        }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// A different day rebuilds all rows from config; the same day only updates progress and claim
    /// states on the existing rows.
    /// </summary>
    public void SetRechargeInfo(DayOfWeek day, uint rechargeMoney, uint getReward)
    {
        if (!dayWeek.HasValue || dayWeek.Value != day)
            InitRechargeInfo(day, rechargeMoney, getReward);
        else
            UpdateLeftInfo(rechargeMoney, getReward);
        
        SortRechargeDayInfo();

        RechargeActivityPanel panel = Common.UIManager.Instance.FindUISceneByType<RechargeActivityPanel>(false);
        panel.UpdateLight(RechargeActivityPanel.TPageType.RechargeDay);
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Positions are set by hand because the UIGrid is removed after the first build, so the sorted
    /// order must be written into localPosition here.
    /// </summary>
    private void SortRechargeDayInfo()
    {
        m_rechargeDayInfo.Sort(CompareInfo);
        for (int i = 0; i < m_rechargeDayInfo.Count; i++)
        {
            RechargeDayInfo info = m_rechargeDayInfo[i];
            // With cellHeight 100, the row at index 2 lands at y = -200.
            info.parentObj.transform.localPosition = new Vector3(0, -cellHeight * (float)i, 0);
        }
    }

    /// <summary>
    /// Orders rows claimable first, then not yet reached, then already claimed, and by ascending id
    /// within a state; for example ids 1 Checked, 2 Check and 3 UnCheck sort as 2, 3, 1.
    /// </summary>
    private int CompareInfo(RechargeDayInfo a, RechargeDayInfo b)
    {
        if (a.checkType == b.checkType)
        {
            if (a.id == b.id)
                return 0;
            else if (a.id > b.id)
                return 1;
            else
                return -1;
        }
        else
        {
            if (GetCheckStateNum(a.checkType) < GetCheckStateNum(b.checkType))
                return -1;
            else
                return 1;
        }
    }

    private int GetCheckStateNum(CheckState type)
    {
        if (type == CheckState.Check)
            return 1;
        else if (type == CheckState.UnCheck)
            return 2;
        else//checked
            return 3;
    }

    /// <summary>
    /// Destroys the old rows before checking the config, so a null list leaves the panel empty and
    /// dayWeek unchanged, and the next call rebuilds again.
    /// </summary>
    private void InitRechargeInfo(DayOfWeek day, uint rechargeMoney, uint getReward)
    {
        ClearObjs();

        List<CfgDailyrecharge> dailyList = CfgDailyrecharge.GetDailyItemByGay(day);
        if (dailyList == null)
            return;

        dayWeek = day;
        recharge = rechargeMoney;
        reward = getReward;

        GameObject listObj = transform.FindChild("Rewards/List/Grid").gameObject;
        GameObject clone = listObj.transform.FindChild("Clone").gameObject;
        Transform leftTrs = clone.transform.FindChild("LeftInfo");
        UILabel leftInfoLab = leftTrs.FindChild("Text").GetComponent<UILabel>();
        UILabel promptLab = clone.transform.FindChild("Prompt").GetComponent<UILabel>();

        // Hides all three state children on the template so each copy starts with none shown and
        // InitRewardBtn turns on just one.
        leftTrs.FindChild("Geted").gameObject.SetActive(false);
        leftTrs.FindChild("NotGet").gameObject.SetActive(false);
        leftTrs.FindChild("CanGet").gameObject.SetActive(false);

        clone.SetActive(true);

        for (int i = 0; i < dailyList.Count; i++)
        {
            CfgDailyrecharge m_info = dailyList[i];
            if (m_info == null)
                continue;

            // Progress is capped at the target: with rechargeMoney 150 and diamond 100 the label
            // reads 100/100, with 50 it reads 50/100. The text is set on the template before
            // AddChild, so each copy inherits its own tier's values.
            leftInfoLab.text = string.Format("{0}/{1}", rechargeMoney > (uint)m_info.diamond ? (uint)m_info.diamond : rechargeMoney, m_info.diamond);
            promptLab.text=string.Format(TextManager.GetText_S(TextDef.recharge_reward_camulative_need),m_info.diamond);

            GameObject go = NGUITools.AddChild(listObj, clone);
            if (go != null)
            {
                go.name = m_info.id.ToString();

                Transform trs = go.transform;

                InitRewardBtn(trs, m_info);
                SetGoods(trs, m_info.reward);
            }
        }
        // The template is shown only while copying so the copies come out active, then hidden
        // again so it is not displayed itself.
        clone.SetActive(false);
        if (cellHeight <= 0f)
            cellHeight = 100f;
        UIGrid grid = listObj.GetComponent<UIGrid>();
        if (grid != null)
        {
            cellHeight = grid.cellHeight;
            // Removing the grid keeps it from re-laying out the rows, leaving SortRechargeDayInfo
            // in control of their order.
            UnityEngine.Object.DestroyImmediate(grid);
        }
        transform.FindChild("Rewards/List").GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Only a change in the recharge total rewrites progress labels; a change in reward alone only
    /// recomputes claim states, and when neither changes nothing is touched.
    /// </summary>
    private void UpdateLeftInfo(uint rechargeMoney, uint getReward)
    {
        if (recharge != rechargeMoney)
        {
            recharge = rechargeMoney;
            reward = getReward;
            for (int i = 0; i < m_rechargeDayInfo.Count; i++)
            {
                RechargeDayInfo m_info = m_rechargeDayInfo[i];
                if (m_info != null)
                {
                    m_info.leftInfoLab.text = string.Format("{0}/{1}", rechargeMoney > (uint)m_info.diamond ? (uint)m_info.diamond : rechargeMoney, m_info.diamond);
                    m_info.checkType = GetRewardType(m_info.id, m_info.diamond);
                }
            }
        }
        else//数值没有变化，更新领取数据
        {
            if (reward != getReward)
            {
                reward = getReward;
                for (int i = 0; i < m_rechargeDayInfo.Count; i++)
                {
                    RechargeDayInfo m_info = m_rechargeDayInfo[i];
                    if (m_info != null)
                    {
                        m_info.checkType = GetRewardType(m_info.id, m_info.diamond);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the recharge and reward fields, so InitRechargeInfo must store them before creating
    /// rows.
    /// </summary>
    private void InitRewardBtn(Transform trs,CfgDailyrecharge info)
    {
        CheckState checkType = CheckState.UnCheck;
         
        GameObject cangetBtn = trs.FindChild("LeftInfo/CanGet").gameObject;
        GameObject cannotget = trs.FindChild("LeftInfo/NotGet").gameObject;

        // Uses += on a freshly cloned object, so each row gets exactly one handler.
        UIEventListener.Get(cannotget).onClick += CannotGetBtn;
        SetGetRewardBtn(cangetBtn, info.id);

        if (info.diamond <= recharge)
        {
            if (reward >= info.id)
            {
                trs.FindChild("LeftInfo/Geted").gameObject.SetActive(true);
                checkType = CheckState.Checked;
            }
            else
            {
                cangetBtn.SetActive(true);
                checkType = CheckState.Check;
            }
        }
        else
        {
            cannotget.SetActive(true);
            checkType = CheckState.UnCheck;
        }

        m_rechargeDayInfo.Add(new RechargeDayInfo(trs, info.id, info.diamond,checkType));
    }

    /// <summary>
    /// A tier is reached when its diamond target is at most the recharge total, and counts as
    /// claimed when reward is at least its id; with recharge 300, reward 2 and tiers id 1 (100), 2
    /// (200) and 3 (500), the results are Checked, Checked and UnCheck.
    /// </summary>
    private CheckState GetRewardType(int id,int diamond)
    {
        CheckState checkType = CheckState.UnCheck;
        if (diamond <= recharge)
        {
            if (reward >= id)
            {
                checkType = CheckState.Checked;
            }
            else
            {
                checkType = CheckState.Check;
            }

        }
        else
        {
            checkType = CheckState.UnCheck;
        }

        return checkType;
    }

    /// <summary>
    /// Replaces any earlier handler by assignment; the tier id is sent as the grade so the server
    /// knows which tier is claimed.
    /// </summary>
    private void SetGetRewardBtn(GameObject btn,int id)
    {
        UIEventListener.Get(btn).onClick = delegate(GameObject _go)
        {
            U2GS_RechargeGettingEvent e = new U2GS_RechargeGettingEvent();
            e.m_type = 3;//每日充值
            e.m_grade = (uint)id;
            Networker.Instance.SendMessage(e);
        };
    }

    /// <summary>
    /// Shows a low-priority system message whose confirm button opens the same cash recharge
    /// purchase as the Recharge button in Awake.
    /// </summary>
    private void CannotGetBtn(GameObject go)
    {
        ButtonInformation btnCancel = new ButtonInformation();
        btnCancel.buttonName = Singleton<TextManager>.Instance.GetTextCancel();


        ButtonInformation btnConfirm = new ButtonInformation();
        btnConfirm.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
        btnConfirm.buttonDelegate = delegate(GameObject o)
        {
            RechargeData.RequstBuy("", TRechargeType.cash, true);
        };
        string tip = TextManager.GetText_S(TextDef.recharge_reward_not_enougth_recharge_confirm);

        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, tip, btnConfirm, btnCancel, 0, MsgPriority.Low, true,true);
    }

    void ClearObjs()
    {
        for (int i = 0; i < m_rechargeDayInfo.Count; i++)
            if (m_rechargeDayInfo[i] != null)
                UnityEngine.Object.DestroyImmediate(m_rechargeDayInfo[i].parentObj);
        m_rechargeDayInfo.Clear();
    }

    /// <summary>
    /// Skips rewards whose carrer is neither 0 nor the player's career, and places the rest in a
    /// row spaced 90 units apart.
    /// </summary>
    private void SetGoods(Transform trs, Reward[] rewards)
    {
        if (rewards == null)
            return;

        int index = 0;
        GameObject list = trs.FindChild("List").gameObject;
        for (int i = 0; i < rewards.Length; ++i)
        {
            Reward item = rewards[i];
            if (item != null)
            {
                if (item.carrer == 0 || item.carrer == ItemCheck.GetCareer)
                {
                    // Tries the item tooltip setup first and falls back to the equipment setup
                    // when it returns null.
                    GameObject rewardItem = Res.ItemSet.SetTipsItem(list, item.id, (uint)(item.param), true, true, false);
                    if(rewardItem == null)
                    {
                        rewardItem = Res.ItemSet.SetEquip(list, item.id, true, true, item.param, true);
                    }

                    if (rewardItem != null)
                    {
                        // Lets drags that start on an icon scroll the surrounding list.
                        rewardItem.AddComponent<UIDragScrollView>();
                        rewardItem.transform.localPosition = new Vector3(index * 90, 0, 0);
                        // Counts only items that were actually placed, so skipped or failed
                        // rewards leave no gaps.
                        index++;
                        if (item.effect && effectitem != null)
                        {
                            GameObject effect = NGUITools.AddChild(rewardItem, effectitem);
                            // Depth 10 draws the effect texture above the item icon.
                            Common.UnityUtils.RequireComponent<UITexture>(effect).depth = 10;
                        }
                    }
                }
            }
        }
    }
    #endregion
}
