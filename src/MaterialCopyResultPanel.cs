/*
 * Shows the material-dungeon result and leaves the dungeon on a ten-second countdown. Open reuses
 * an open panel or opens a new one, stores the result and calls InitRewardPanel, which switches
 * between the pass and fail views and fills the reward grid from the special-instance config.
 * OnUIResLoaded caches nodes and starts the timer, and Update drives LeaveTime every frame.
 * bntOutCopy closes the panel and sends the leave request, whether the button or the timer
 * triggers it.
 */
using UnityEngine;
using Common;
using System.Collections.Generic;
using Network.Messages;
using Network;
using Locale;
using Daily;

public class MaterialCopyResultPanel : UIScene
{

    private Transform m_Pass;
    private Transform m_fail;

    private Transform m_item;
    private UILabel m_passSuccess;
    private UILabel m_outText;

    private Network.Messages.GS2U_MaterialCopyMapResult m_result = null;

    /// <summary>
    /// Countdown length in seconds, measured from curTime.
    /// </summary>
    private int leaveTime = 10;
    private float curTime;
    public static MaterialCopyResultPanel Open(Network.Messages.GS2U_MaterialCopyMapResult msg)
    {
        MaterialCopyResultPanel emp = Common.UIManager.Instance.FindUISceneByType<MaterialCopyResultPanel>(false);
        if (emp == null)
        {
            emp = Common.UIManager.Instance.OpenScene<MaterialCopyResultPanel>("UI/Panel/MaterialCopy/MaterialCopyResultPanel", true, true);
        }
        else
        {
            // Reusing an open panel restarts the countdown from now.
            emp.rootGameObject.SetActive(true);
            emp.curTime = Time.time;
        }
        emp.m_result = msg;
        emp.InitRewardPanel();
        return emp;
    }
    protected override void OnUIResLoaded()
    {
        m_item = rootGameObject.transform.Find("List/Grid");
        m_Pass = rootGameObject.transform.Find("Pass");
        m_fail = rootGameObject.transform.Find("Fail");

        m_passSuccess = m_Pass.Find("Reword/passSuccess").GetComponent<UILabel>();
        m_outText = rootGameObject.transform.Find("Background/out/Text").GetComponent<UILabel>();
        UIEventListener.Get(rootGameObject.transform.Find("Background/out").gameObject).onClick = bntOutCopy;
        curTime = Time.time;
    }

    void Update()
    {
        LeaveTime(Time.time);
    }
    private void LeaveTime(float time)
    {
        // The cast truncates: with curTime 100, the label reads 9 at time 100.4, and at 109.2 the
        // remainder 0.8 truncates to 0 and the panel leaves.
        int remain = (int)(curTime + leaveTime - time);
        if (remain <= 0)
        {
            bntOutCopy(null);
            return;
        }
        m_outText.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.common_leave), remain.ToString());
    }

    private void InitRewardPanel()
    {
        if (m_result == null)
        {
            return;
        }
        // Assist runs hide the reward list and show the no-award tip by scaling to zero rather
        // than deactivating.
        m_Pass.Find("Reword/RewordList").localScale = m_result.m_isAssist ? Vector3.zero : Vector3.one;
        m_Pass.Find("Reword/noAwardTips").localScale = m_result.m_isAssist ? Vector3.one : Vector3.zero;
        // A state of 0 means the dungeon was passed; any other value shows the fail view.
        bool isPass = m_result.m_state == 0 ? true: false;
        m_Pass.gameObject.SetActive(isPass);
        m_fail.gameObject.SetActive(!isPass);

        Database.Cfgmapsetting month = Database.Cfgmapsetting.Get(m_result.m_copyMapID);
        // Without a map config, the pass or fail view stays shown but its texts and rewards are
        // not filled.
        if (month == null)
        {
            return;
        }
        if (isPass)
        {
            m_passSuccess.text = Locale.TextManager.GetText_S(Locale.TextDef.specialinstanceend4);

            Database.Cfgspecialinstance[] prortys = Database.Cfgspecialinstance.GetAll();
            Transform Grid = m_Pass.Find("Reword/RewordList/Grid");
            // Clears old icons back to front and detaches each one first, since Destroy only takes
            // effect at frame end and the grid would otherwise still lay them out.
            for (int k = Grid.childCount - 1; k >= 0; k--)
            {
                Transform old = Grid.GetChild(k);
                old.parent = null;
                UnityEngine.Object.Destroy(old.gameObject);
            }
            for (int i = 0; i < prortys.Length; i++)
            {
                var c = prortys[i];
                // Rewards come from every config row matching both the map id and the finished
                // chapter; each item row is [item id, count].
                if (c.id == m_result.m_copyMapID && c.turn == m_result.m_finishChapter)
                {
                    for (int j = 0; j < c.item.Length; j++)
                    {
                        showRewardItemList(Grid, c.item[j][0], c.item[j][1]);
                    }
                }
            }
            // Asks the UIGrid to lay out the new children on its next update.
            Grid.GetComponent<UIGrid>().repositionNow = true;
            m_Pass.Find("dekaronLevel_0").GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.specialinstanceend2), m_result.m_finishChapter);
        }
        else
        {
            m_fail.Find("Dekaronfail").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.specialinstanceend1);
            m_fail.Find("dekaronLevel").GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.specialinstanceend2), m_result.m_finishChapter);
            m_fail.Find("Reword/txtdis").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.specialinstanceend3);
        }
    }
    /// <summary>
    /// Adds one cell per drop entry to List/Grid with its count and bind flag, then repositions the
    /// grid.
    /// </summary>
    void UpdateCopyMapDropItem(List<CopyMapDropItem> dropItems)
    {
        for (int i = 0; i < dropItems.Count; ++i)
        {
            showRewardItemList(m_item, dropItems[i].m_itemID, dropItems[i].m_number, dropItems[i].m_isBind);
        }
        m_item.GetComponent<UIGrid>().repositionNow = true;
    }
    /// <summary>
    /// Closes this panel before asking the server to leave the dungeon.
    /// </summary>
    void bntOutCopy(GameObject go)
    {
        Common.UIManager.Instance.CloseScene(this, true);
        U2GS_LeaveCopyMap msg = new U2GS_LeaveCopyMap();
        Networker.Instance.SendMessage(msg);
    }

    /// <summary>
    /// Builds one reward cell like the selection panel's version, but leaves placement to the
    /// parent grid. It draws the count label at depth 23, above the others, and shows the bind
    /// marker only when isband is set. IDs of 30000 and above, or IDs without a config, are
    /// skipped.
    /// </summary>
    private void showRewardItemList(Transform parent, int itemID, int num = 1, bool isband = true)
    {
        Database.Cfgitem cfgItem = null;
        GoodGrid itemBtn = null;
        bool needShowItem = itemID < 30000;
        if (needShowItem)
        {
            cfgItem = Database.Cfgitem.GetFromDict(itemID);
        }
        if (needShowItem && cfgItem != null)
        {
            itemBtn = GoodGrid.Create(cfgItem, num);
        }

        if (cfgItem == null)
            return;
        itemBtn.transform.parent = parent;
        itemBtn.gameObject.name = itemID.ToString();
        itemBtn.transform.localScale = Vector3.one;

        var iconTf = itemBtn.transform.Find("Icon");
        var iconSprite = iconTf.GetComponent<UISprite>();
        iconSprite.depth = 22;

        var qualityBGTf = itemBtn.transform.Find("QualityBG");
        UISprite iconQuality = qualityBGTf.GetComponent<UISprite>();
        iconQuality.depth = 21;

        var bandTf = itemBtn.transform.Find("Bind");
        bandTf.gameObject.SetActive(isband);
        var numTf = itemBtn.transform.Find("Num");
        UILabel num1Label = numTf.GetComponent<UILabel>();
        num1Label.depth = 23;

        Transform bgTransform = itemBtn.transform.Find("BG");
        bgTransform.GetComponent<UISprite>().depth = 21;
    }
}
