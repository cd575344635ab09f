/*
 * Shows the sweep panel for one copy map and runs sweeps from it, either once, in a timed loop, or
 * floor by floor in warrior-trial mode. OpenCopyClearPanel picks the mode: with an action it hides
 * the normal buttons and sweeps by calling that action; otherwise it sends U2GS_RequestAutoDeal
 * for mapId. Each sweep first passes CheckTimes, CheckMoney and CheckBag. SetSweepResult takes a
 * sweep ack, stacks a block of rewards in the scroll view and re-arms the loop flags. OnUpdate and
 * the ClearAllWarriorTrial coroutine drive repeated sweeps through the shared flags loopSweepRet,
 * isLoopSweep and clearWarriorTrialRet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using GameLogic;
using Network;
using Network.Messages;
using Locale;
using PelnoTra;
using Goods;
using Goods.Container;
using UICommon;
using Game;

public class CopyClearPanel : UIScene
{
    public static int getSweepLv
    {
        get { return GoodsValue.GetInt("sweep_level", 8); }
    }

    public static int getSweepOpenMinLv
    {
        get { return GoodsValue.GetInt("sweeplv", 35); }
    }

    private Transform offsetTrs = null;
    private Transform dropParent = null;
    private UIScrollView dropView = null;
    private GameObject dropClone = null;
    private UISprite m_dropBg;
    private UILabel m_sweepTimes;
    private UILabel m_resetInfo;
    private UILabel m_dropExp;
    private UILabel m_dropGold;
    private GameObject m_dropItemBg;
    private GameObject m_Prompt;
    private GameObject m_noPrompt;
    private GameObject m_warriortrialBtn = null;
    private GameObject m_btnInfo;
    private GameObject m_btnSweep;
    private GameObject m_ClearOne;
    private GameObject m_ClearAll;

    /// <summary>
    /// Reward icons per row in a result block, and the pixel spacing used both between icons and as
    /// the height of each extra row.
    /// </summary>
    private const int lineMaxNum = 7;
    private const float spaceIng = 95f;

    /// <summary>
    /// Cost of one sweep. It is reset to 0 on each open, then filled lazily from Cfgsweeping_drop
    /// by RefreshRestTimes, and CheckMoney compares it with gold plus bound gold.
    /// </summary>
    private int costMoney = 0;
    /// <summary>
    /// Count of successful sweep results on this panel instance; opening the panel again does not
    /// reset it.
    /// </summary>
    private int sweepTimes = 0;
    private int mapId = 0;
    /// <summary>
    /// Daily limit: the map's daily_effectivecount plus the times bought for it.
    /// </summary>
    private int allTimes = 0;
    /// <summary>
    /// Local y of the next result block; SetSweepResult lowers it by each block's height so blocks
    /// stack downward.
    /// </summary>
    private float posY = 0;
    /// <summary>
    /// Height of the template block with one row of icons, read before any clone is made.
    /// </summary>
    private int bgHeight = 0;
    /// <summary>
    /// Current warrior-trial floor from the server, compared with m_allPoint (the Cfgwarriortrial
    /// row count); sweeping by action only goes on while it is below the total.
    /// </summary>
    public int m_curPoint = 0;
    private int m_allPoint = 0;
    public int m_historyMaxFloor = 0;
    /// <summary>
    /// Set by the sweep button and by each successful result. ClearAllWarriorTrial runs the action
    /// only while it is set and clears it at once, so each further call waits for a result.
    /// </summary>
    private bool clearWarriorTrialRet = false;

    /// <summary>
    /// Earliest time for the next looped request, one second after the previous one was sent.
    /// </summary>
    private float sweepTime = 0f;
    /// <summary>
    /// isLoopSweep says the ClearAll loop is switched on. loopSweepRet says OnUpdate may send the
    /// next request; it is cleared on every send and set again from isLoopSweep when a result
    /// arrives.
    /// </summary>
    private bool isLoopSweep = false;
    private bool loopSweepRet = false;
    /// <summary>
    /// Non-null selects warrior-trial mode: CheckMoney then passes without a cost, and sweeps call
    /// this action instead of sending U2GS_RequestAutoDeal.
    /// </summary>
    private System.Action tempAction = null;
    /// <summary>
    /// Looped requests allowed per ClearAll press, counted by successful results.
    /// </summary>
    private const int MAX_LOOP_SWEEP = 10;
    private int loopSweepCount = 0;

    private NetMessageReg m_msgReg = null;

    protected override void OnUIResLoaded()
    {
        // Closes the normal camera while the panel is up; OnPreDestroy opens it again.
        UIManager.Instance.CloseCamera(Common.CameraType.Normal);
        offsetTrs = rootTransform.FindChild("Anchor/Offset");
        dropParent = offsetTrs.FindChild("Items/DropItem");
        dropView = dropParent.GetComponent<UIScrollView>();
        dropClone = dropParent.FindChild("Clone").gameObject;
        m_dropBg = dropClone.GetComponent<UISprite>();
        m_sweepTimes = dropClone.transform.FindChild("SweepTimes").GetComponent<UILabel>();
        m_dropExp = dropClone.transform.FindChild("Exp").GetComponent<UILabel>();
        m_dropGold = dropClone.transform.FindChild("Gold").GetComponent<UILabel>();
        m_dropItemBg = dropClone.transform.FindChild("Items/0").gameObject;
        m_Prompt = offsetTrs.transform.FindChild("Prompt").gameObject;
        m_resetInfo = offsetTrs.FindChild("Prompt/TimesDesc").GetComponent<UILabel>();
        m_noPrompt = offsetTrs.transform.FindChild("NoPrompt").gameObject;
        m_warriortrialBtn = offsetTrs.transform.FindChild("warriortrialBtn").gameObject;
        m_warriortrialBtn.SetActive(false);
        m_btnInfo = m_warriortrialBtn.transform.FindChild("btnInfo").gameObject;
        m_btnSweep = m_warriortrialBtn.transform.FindChild("btnSweep").gameObject;
        m_ClearAll = offsetTrs.transform.FindChild("ClearAll").gameObject;
        m_ClearOne = offsetTrs.transform.FindChild("ClearOne").gameObject;

        UIEventListener.Get(m_ClearOne).onClick = (go) => { SendSweepCopyMsg(); };
        UIEventListener.Get(m_btnSweep).onClick = (go) =>
        {
            // Set first so the coroutine's first step fires without waiting for a result.
            clearWarriorTrialRet = true;
            StartCoroutine(ClearAllWarriorTrial());
        };
        UIEventListener.Get(m_btnInfo).onClick = btnOnClick_ExplainHandler;
        UIEventListener.Get(offsetTrs.FindChild("Close").gameObject).onClick = (go) =>
        {
            UIManager.Instance.CloseScene(this);
        };
        // The clone is a hidden template that SetSweepResult copies once per result, and its
        // height is the base for a one-row block.
        dropClone.SetActive(false);
        bgHeight = m_dropBg.height;

        // Trial floor updates arrive as GS2U_SweepWarriorTrialSuccess; the registration is
        // disposed in OnPreDestroy.
        m_msgReg = new NetMessageReg
            (
                NetMessageReg.Bind<GS2U_SweepWarriorTrialSuccess>(OnNetMessage)
            );
    }

    /// <summary>
    /// Runs at most m_historyMaxFloor steps, 0.1 s apart. A step runs the action only if the
    /// previous result has come back. If no result has come back, the step is tried again 0.1 s
    /// later without being counted. If any check fails, the coroutine
    /// ends. Once every floor is cleared, each step shows the prompt again and the loop keeps
    /// going.
    /// </summary>
    IEnumerator ClearAllWarriorTrial()
    {
        for (int i = 0; i < m_historyMaxFloor; i++)
        {
            if (CheckTimes() && CheckMoney() && CheckBag())
            {
                if (null != tempAction)
                {
                    if (m_curPoint < m_allPoint)
                    {
                        if (clearWarriorTrialRet)
                        {
                            tempAction();
                            // Cleared right after the call, so later steps wait until
                            // SetSweepResult sets it again after the reply.
                            clearWarriorTrialRet = false;
                        }
                        else
                        {
                            i--;
                        }
                    }
                    else
                    {
                        string codeDesc;
                        int promptMode;
                        ErrorCode.GetCodeDesc((int)ErrorCode.ClientErrorCode.SkyLand_Info, out codeDesc, out promptMode);
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, codeDesc, null, null, 0, MsgPriority.Low, true, true);
                    }
                }
            }
            else
            {
                yield break;
            }
            yield return new WaitForSeconds(0.1f);
        }
        yield break;
    }

    void OnNetMessage(GS2U_SweepWarriorTrialSuccess msg)
    {
        // Updates the title with the server's current floor; m_curPoint is what the coroutine and
        // SendSweepCopyMsg compare with m_allPoint.
        m_sweepTimes.text = string.Format(TextManager.GetText_S(TextDef.common_wipe_titleInfo), msg.m_cur);
        m_curPoint = msg.m_cur;
    }

    private void btnOnClick_ExplainHandler(GameObject go)
    {
        Singleton<SinglePanelMgr>.Instance.MessagePanel(
            MsgType.SystemMsg, TextManager.GetText_S(TextDef.Dekaron_30),
            null, null, 0, MsgPriority.Low, true, true);
        // After the explanation box opens, its text widget gets a left pivot when the path is
        // found.
        MessageBoxPanel topBox = UIManager.Instance.FindUISceneByType<MessageBoxPanel>(false);
        if (topBox != null)
        {
            Transform textTrans = topBox.transform.Find("Anchor/Offset/InformationText/Text");
            if (textTrans != null)
            {
                textTrans.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Left;
            }
        }
    }

    /// <summary>
    /// Drives the ClearAll loop. It acts only once sweepTime has passed, and only while
    /// loopSweepRet is set, which happens after a successful result or a press of ClearAll.
    /// </summary>
    public override void OnUpdate()
    {
        if (loopSweepRet)
        {
            if (UnityEngine.Time.time > sweepTime)
            {
                if (loopSweepCount < MAX_LOOP_SWEEP)
                {
                    // The left operand is read before the call. With the loop on, a failed check
                    // returns false, so the loop is switched off and the button relabeled; a
                    // successful send returns true, and the next request waits at least one
                    // second. If SendSweepCopyMsg itself sets isLoopSweep to false, this
                    // comparison still uses the old true, so the loop stays off.
                    if (isLoopSweep != SendSweepCopyMsg())
                    {
                        isLoopSweep = !isLoopSweep;
                        RefreshClearAllState();
                    }
                    else
                    {
                        sweepTime = UnityEngine.Time.time + 1f;
                    }
                }
                else
                {
                    // After MAX_LOOP_SWEEP results, for example when the tenth success raises
                    // loopSweepCount to 10, the loop switches itself off and the button goes back
                    // to its start text.
                    isLoopSweep = !isLoopSweep;
                    loopSweepRet = isLoopSweep;
                    RefreshClearAllState();
                }              
            }
        }   
    }

    /// <summary>
    /// Returns null for a null map; otherwise it fetches the shared panel from GlobalUI and sets it
    /// up in normal, non-action mode.
    /// </summary>
    public static CopyClearPanel Open(Cfgmapsetting mapInfo)
    {       
        if (mapInfo != null)
        {
            CopyClearPanel panel = GlobalUI.sharedInstance.Get<CopyClearPanel>(GlobalUI.GroupId.Default);
            panel.OpenCopyClearPanel(mapInfo);

            return panel;
        }
        return null;
    }
    public void OpenCopyClearPanel(Cfgmapsetting mapInfo,System.Action action=null)
    {
        tempAction = action;
        // Warrior-trial mode shows only the trial buttons and takes the floor total from the
        // Cfgwarriortrial row count.
        if (action != null)
        {
            m_Prompt.SetActive(false);
            m_warriortrialBtn.SetActive(true);
            m_ClearOne.SetActive(false);
            m_ClearAll.SetActive(false);
            m_allPoint = Cfgwarriortrial.rowCount;
        }
        else
        {
            m_Prompt.SetActive(true);
            m_warriortrialBtn.SetActive(false);
            m_ClearOne.SetActive(true);
            m_ClearAll.SetActive(true);
        }
        mapId = mapInfo.id;
        // Cleared so RefreshRestTimes loads the cost for the new map.
        costMoney = 0;
        allTimes = mapInfo.daily_effectivecount + Daily.DailyManager.Instance.GetBuyMapEnterTimesCount(mapId, (int)Daily.DailyType.DailyType_Copyastrict);
        RefreshRestTimes();

        string showName = mapInfo.show_name;
        // Maps with subtype 6 get the map_diif_hero text appended in parentheses.
        if (mapInfo.subtype == 6)
        {
            showName += "(" + TextManager.GetText_S(TextDef.map_diif_hero) + ")";
        }
        offsetTrs.FindChild("Title/Label").GetComponent<UILabel>().text = showName;
         
        // Replaces any earlier handler. Each press flips isLoopSweep and loopSweepRet together.
        // Switching off relabels the button at once; switching on resets the count and leaves the
        // first send to OnUpdate, and the label changes when the first result arrives.
        UIEventListener.Get(offsetTrs.FindChild("ClearAll").gameObject).onClick = (go) =>
            {
                isLoopSweep = !isLoopSweep;
                loopSweepRet = isLoopSweep;
                if (!loopSweepRet && !isLoopSweep)
                {
                    RefreshClearAllState();
                }
                if (isLoopSweep && loopSweepRet)
                {
                    loopSweepCount = 0;
                }
            };  
    }

    public void SetSweepResult(GS2U_RequestAutoDealAck msg)
    {
        if (null == msg)
        {
            return;
        }

        // Any ack that is not a success for mapId, including one for another map, switches the
        // loop off.
        if (msg.m_copyMapID == mapId && msg.m_isSuccess)
        {
            m_noPrompt.SetActive(false);
            sweepTimes++;
            // In trial mode the title shows the floor from OnNetMessage instead of this count.
            if(null == tempAction)
            { 
                m_sweepTimes.text = string.Format(TextManager.GetText_S(TextDef.common_wipe_titleInfo), sweepTimes);
            }

            if (MapUtil.MapIsBraveTrials(msg.m_copyMapID) == true)
            {
                m_dropExp.gameObject.SetActive(false);
            }
            else
            {
                m_dropExp.gameObject.SetActive(true);
                m_dropExp.text = msg.m_expReward.ToString();
            }

            GameObject clone = NGUITools.AddChild(dropParent.gameObject, dropClone);
            clone.SetActive(true);
            clone.transform.localPosition = new Vector3(0, posY, 0);

            int line = 0;
            GameObject items = clone.transform.FindChild("Items").gameObject;

            // With the exp label hidden, the item row moves to the exp label's x so it starts
            // where exp would have been.
            if (m_dropExp.gameObject.activeSelf == false)
            {
                items.transform.localPosition = new Vector3(m_dropExp.transform.localPosition.x, items.transform.localPosition.y, items.transform.localPosition.z);
            }

            //金钱
            if (null != msg.m_coinReward)
            {
                // Coins with a positive value come first, then items, all on one grid: slot n sits
                // at x = (n % 7) * 95 and y = -(n / 7) * 95, so slot 9 lands at (190, -95).
                for (int i = 0; i < msg.m_coinReward.Count; i++)
                {
                    if (msg.m_coinReward[i].m_value > 0)
                    {
                        var coinGo = ItemSet.SetWealthyItem(items, (WealthType)msg.m_coinReward[i].m_coinType, msg.m_coinReward[i].m_value);
                        if (coinGo != null)
                        {
                            coinGo.transform.localPosition = new Vector3((line % lineMaxNum) * spaceIng, -(line / lineMaxNum) * spaceIng, 0);  //一行放7个
                            // Lets drags that start on an icon scroll the view.
                            coinGo.AddComponent<UIDragScrollView>();
                            line += 1;
                        }
                    }
                }
            }
            
            //物品
            if (null != msg.m_dropItems)
            {
                // Only the first seven drop entries are looked at. Entries with a non-positive
                // count, or that neither SetItem nor SetEquip places, take no slot.
                int max = msg.m_dropItems.Count > lineMaxNum ? lineMaxNum : msg.m_dropItems.Count;
                for (int i = 0; i < max; i++)
                {
                    CopyMapDropItem dropItem = msg.m_dropItems[i];
                    if (dropItem.m_number > 0)
                    {
                        GameObject item = null;

                        //道具表里找不到Item再去道具表里找装备。
                        if ((item = ItemSet.SetItem(items, dropItem.m_itemID, (uint)dropItem.m_number, dropItem.m_isBind, false)) == null)
                        {
                            item = ItemSet.SetEquip(items, dropItem.m_itemID, false, dropItem.m_isBind, dropItem.m_quality);
                        }
                        
                        if (item != null)
                        {
                            // A 95 by 95 collider makes the icon clickable; the handler shows tips
                            // for the captured entry's m_itemUID.
                            BoxCollider col = item.AddComponent<BoxCollider>();
                            col.size = new Vector3(spaceIng, spaceIng, 0);

                            UIEventListener.Get(item).onClick = (_go) =>
                            {
                                Singleton<BaseTips>.Instance.TipsPanelShow(dropItem.m_itemUID, _go, null, null, null, true);
                            };

                            item.AddComponent<UIDragScrollView>();
                            item.transform.localPosition = new Vector3((line % lineMaxNum) * spaceIng, -(line / lineMaxNum) * spaceIng, 0);  //一行放7个
                            line++;
                        }
                    }
                }
            }

            // Each row after the first adds 95. With integer division, 0 to 7 icons give bgHeight
            // (since -1 / 7 is 0), and 8 to 14 icons give bgHeight + 95.
            int daltaHeight = (int)(bgHeight + (line - 1) / lineMaxNum * spaceIng);
            UISprite wigit= clone.GetComponent<UISprite>();
            wigit.height = daltaHeight;
            posY -= daltaHeight;

            // Jumps to the end when the content overflows so the newest block is visible;
            // otherwise it stays at the start.
            if (dropView.shouldMoveVertically)
            {
                dropView.SetDragAmount(1.0f, 1.0f, false);
            }
            else
            {
                dropView.SetDragAmount(0.0f, 0.0f, false);
            }

            RefreshRestTimes();

            // Re-arms OnUpdate if the loop is on, and lets the trial coroutine take its next step.
            loopSweepRet = isLoopSweep;
            clearWarriorTrialRet = true;
            if (loopSweepRet && isLoopSweep)
            {
                loopSweepCount++;
                RefreshClearAllState();
            }
            
        }
        else
        {
            isLoopSweep = false;
            RefreshClearAllState();
        }
    }

    /// <summary>
    /// Shows the remaining sweeps and the cost, and tells an open CopyPanel to update its count.
    /// </summary>
    private void RefreshRestTimes()
    {
        if (costMoney <= 0)
        {
            Cfgsweeping_drop dropDb = Cfgsweeping_drop.Get(mapId);
            if (dropDb != null)
            {
                costMoney = dropDb.cost_money;
            }
        }

        // An allTimes of 9999 shows the unlimited text instead of a count and skips the CopyPanel
        // update.
        if (allTimes == 9999)
            m_resetInfo.text = String.Format(TextManager.GetText_S(TextDef.common_wipe_baseInfo2), TextManager.GetText_S(TextDef.common_wipe_infiniti));
        else
        {
            int restTimes = allTimes - Daily.DailyManager.Instance.GetMapEnterCount(mapId);
            // Clamped at zero: allTimes 5 with 7 entries shows 0, not -2.
            restTimes = restTimes > 0 ? restTimes : 0;

            if (costMoney > 0)
            {
                m_resetInfo.text = String.Format(TextManager.GetText_S(TextDef.common_wipe_baseInfo), restTimes, costMoney);
            }
            else
            {
                m_resetInfo.text = String.Format(TextManager.GetText_S(TextDef.common_wipe_baseInfo2), restTimes);
            }

            CopyPanel cp = UIManager.Instance.FindUISceneByType<CopyPanel>();
            if (cp != null)
            {
                cp.UpdateRemainCount();
            }
        }
    }

    /// <summary>
    /// Returns true whenever the three checks pass, even if only the action ran, the floor prompt
    /// showed or AddActionPoint was called. It always clears loopSweepRet, so OnUpdate waits for
    /// the next result.
    /// </summary>
    private bool SendSweepCopyMsg()
    {
        bool sent = false;
        if (CheckTimes() && CheckMoney() && CheckBag())
        {
            if (null != tempAction)
            {
                if (m_curPoint < m_allPoint)
                {
                    tempAction();
                }
                else
                {
                    string codeDesc;
                    int promptMode;
                    ErrorCode.GetCodeDesc((int)ErrorCode.ClientErrorCode.SkyLand_Info, out codeDesc, out promptMode);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, codeDesc, null, null, 0, MsgPriority.Low, true, true);
                }
            }
            else
            {
                CopyPanel copyPanel = UIManager.Instance.FindUISceneByType<CopyPanel>();
                // When CopyPanel reports CanAddActionAtNoAction, AddActionPoint is called and the
                // loop is stopped instead of sending the request.
                if (copyPanel.CanAddActionAtNoAction())
                {
                    copyPanel.AddActionPoint(null);
                    isLoopSweep = false;
                    RefreshClearAllState();
                }
                else
                {
                    U2GS_RequestAutoDeal msg = new U2GS_RequestAutoDeal();
                    msg.m_mapID = (ushort)mapId;
                    Networker.Instance.SendMessage(msg);
                }
            }
            sent = true;
        }

        loopSweepRet = false;
        return sent;
    }

    protected override void OnPreDestroy()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        if (UIManager.Instance != null)
        {
            UIManager.Instance.OpenCamera(Common.CameraType.Normal);
        }
    }

    private bool CheckTimes()
    {
        // Uses the same remaining-count formula as RefreshRestTimes and shows the no-times prompt
        // at zero or below.
        int remindTimes = allTimes - Daily.DailyManager.Instance.GetMapEnterCount(mapId);
        if (remindTimes <= 0)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                TextManager.GetText_S(TextDef.common_wipe_message2), null, null, 
                0, MsgPriority.Low, true, true);
            return false;
        }

        return true;
    }

    private bool CheckMoney()
    {
        if (null != tempAction)
        {
            return true;
        }
        else
        {
            // Gold and bound gold are summed; with no props the total is 0, which passes only when
            // costMoney is 0.
            ulong allMoney = 0;
            if (LPersistentData.props != null)
            {
                allMoney += (ulong)LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Gold);
                allMoney += (ulong)LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.BindGold);
            }
            if (allMoney >= (ulong)costMoney)
            {
                return true;
            }

            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                TextManager.GetText_S(TextDef.J_2), null, null, 
                0, MsgPriority.Low, true, true);
            return false;
        }
    }

    private bool CheckBag()
    {
        // Needs at least two free slots in the equip bag and in the item bag. The equip bag is
        // checked first, and each shortfall shows its own message.
        if (BackpackInfoManager.Instance.GetBackpackLaveNumByType(ContainerType.Item_Location_Equip_Bag) >= 2)
        {
            if (BackpackInfoManager.Instance.GetBackpackLaveNumByType(ContainerType.Item_Location_Bag) >= 2)
            {
                return true;
            }

            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                TextManager.GetText_S(TextDef.common_backpack_message2), null, null, 
                0, MsgPriority.Low, true, true);
        }
        else
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                TextManager.GetText_S(TextDef.common_backpack_message3), null, null, 
                0, MsgPriority.Low, true, true);
        }
        return false;
    }

    private void RefreshClearAllState()
    {
        // Shows the stop text while the loop is on and the start text otherwise.
        offsetTrs.FindChild("ClearAll").GetComponent<UILabel>().text = isLoopSweep ? TextManager.GetText_S(TextDef.UPDATEPANEL_STOP) : TextManager.GetText_S(TextDef.common_wipe_message3);
    }
}
