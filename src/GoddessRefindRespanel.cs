/*
 * Renders a server-supplied list of RefindResInfo entries as cards, each with a reward grid and a
 * gold or diamond button, and sends a single-entry request when a button is pressed. On load the
 * panel hooks DisplayRefindList to slot_RefindRes and then sends a RefindResList request with a
 * null list. The switch toggle flips isMoneyRefindRes and redraws from the list cached in
 * DailyActiveManager. Card nodes are cloned from a hidden template and reused by their index
 * names, with child 0 kept alive across redraws. Each button click rebuilds signItemList as a
 * reward preview, and the diamond path goes through a confirm dialog that checks the player's
 * balances first.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Database;
using Network.Messages;
using Locale;
using Common;

public class GoddessRefindRespanel : UIScene
{
    /// <summary>
    /// Parent of the card nodes, which are named "0", "1" and so on in display order; its child 0
    /// is never destroyed here, only hidden when no card is shown.
    /// </summary>
    Transform m_list;
    Transform m_node;
    UILabel   m_noTip;

    /// <summary>
    /// Id of the entry whose button was last clicked; set in OnButtonRefind and read by the confirm
    /// callback and by ComfirmBuyOne.
    /// </summary>
    uint m_tempID;
    GameObject MoneyRefindSwitch;
    /// <summary>
    /// Reward preview rebuilt from the clicked entry's ext_item on every click, so the doubling in
    /// SignItemShow applies to a freshly built list each time.
    /// </summary>
    List<Goods.ShowItemInfo> signItemList = new List<Goods.ShowItemInfo>();

    /// <summary>
    /// True shows the diamond button and cost on cards with times left, false shows the gold
    /// button; it starts true and is pushed into the toggle on load.
    /// </summary>
    bool isMoneyRefindRes = true;

    protected override void OnUIResLoaded()
    {
        m_list = rootTransform.FindChild("ListRefindRes");
        m_node = rootTransform.Find("tmp");
        m_node.gameObject.SetActive(false);

        var props = PelnoTra.LPersistentData.props;
        var roleID = props.GetBaseProp<string>(RolebaseAttribute.RoleID);

        m_noTip = rootTransform.Find("Tip").GetComponent<UILabel>();
        m_noTip.text = TextManager.GetText_S(TextDef.refindResNoTip);

        MoneyRefindSwitch = rootTransform.FindChild("MoneyRefindSwitch").gameObject;
        // The handler only rereads the toggle and redraws the cached list, so switching changes
        // which button and cost appear without a new server request.
        AccessCheckBoxClickFunc(MoneyRefindSwitch, go =>
        {
            int state = GetCheckBoxState(MoneyRefindSwitch);
            isMoneyRefindRes = state == 1 ? true : false;

            DisplayRefindList(DailyActiveManager.Instance.RefindResList);
        });
        GameObject switchObj = MoneyRefindSwitch.transform.FindChild("Switch").gameObject;
        UIToggle mToggle = switchObj.GetComponent<UIToggle>();
        if (mToggle != null)
        {
            // Aligns the toggle with the starting value of isMoneyRefindRes so the first redraw
            // and the switch agree.
            mToggle.SetValue(isMoneyRefindRes);
        }

        // The handler is attached before the request goes out, and OnPreDestroy detaches it again.
        Game.Sig.player.slot_RefindRes += DisplayRefindList;
        Network.Messages.RefindResList _req = new Network.Messages.RefindResList();
        _req.m_resList = null;
        Network.Networker.Instance.SendMessage(_req);
    }

    /// <summary>
    /// Nulls the shared list, destroys every card except child 0, and detaches from slot_RefindRes
    /// so a destroyed panel is not redrawn by a later signal.
    /// </summary>
    protected override void OnPreDestroy()
    {
        if (DailyActiveManager.Instance != null)
        {
            DailyActiveManager.Instance.RefindResList = null;
        }

        //从1号索引开始，是为了节点可以被重复使用，这样可以模拟对象池动态新增界面
        for (int i = m_list.childCount - 1; i > 0; i--)
        {
            UnityEngine.GameObject.Destroy(m_list.GetChild(i).gameObject);
        }

        Game.Sig.player.slot_RefindRes -= DisplayRefindList;
    }


    /// <summary>
    /// Redraws all cards. A null list is not treated as empty: NoRefindTimes returns false, the
    /// list stays visible, no card is built and child 0 is hidden below. An empty list, or one
    /// where every m_number is 0, shows the tip instead. Once any entry has times left, every entry
    /// with a Cfgfind_res row gets a card, including those at 0; entries without a row are skipped
    /// without using up an index.
    /// </summary>
    void DisplayRefindList(List<RefindResInfo> ary)
    {
        m_node.gameObject.SetActive(false);
        m_noTip.gameObject.SetActive(true);
        if (NoRefindTimes(ary))
        {
            m_noTip.gameObject.SetActive(true);
            m_list.gameObject.SetActive(false);
            return;
        }
        else
        {
            m_noTip.gameObject.SetActive(false);
            m_list.gameObject.SetActive(true);
        }
        int idx = 0;

        for (int i = 0; ary != null && i < ary.Count; i++)
        {
            RefindResInfo info = ary[i];
            Cfgfind_res d = Cfgfind_res.Get((int)info.m_id);
            if (d == null) continue;

            // Reuses the card already named after this index, otherwise clones the template; idx
            // counts only rendered entries.
            Transform node = m_list.Find(idx.ToString());
            if (node == null) node = (NGUITools.AddChild(m_list.gameObject, m_node.gameObject)).transform;
            node.name = idx.ToString();

            node.localScale = Vector3.one;
            // Two columns with 206-unit rows: even indices sit at x -60 and odd ones at x 505, and
            // y is 140 minus 206 per row. For idx 3, x is 505 and y is 140 - 206 = -66; for idx 4,
            // x is -60 and y is -272.
            node.localPosition = new Vector3(idx % 2 == 0 ? -60: 505, idx / 2 * -206 + 140, 0);
            node.gameObject.SetActive(true);

            DisplayRefindOne(node, info, d);
            idx++;
        }

        //从1号索引开始，是为了节点可以被重复使用，这样可以模拟对象池动态新增界面
        for (int i = m_list.childCount - 1, e = Math.Max(idx, 1); i >= e; i--)
        {
            UnityEngine.GameObject.Destroy(m_list.GetChild(i).gameObject);
        }
        if (idx == 0 && m_list.childCount > 0) m_list.GetChild(0).gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills one card. Grid slots are named "0", "1" and so on in the order exp, then the
    /// type_number reward, then ext_item. An existing slot with that name is kept and only
    /// re-placed, and GoodGrid.Create runs only when the slot is missing. Both buttons carry info
    /// and d for OnButtonRefind.
    /// </summary>
    void DisplayRefindOne(Transform node, RefindResInfo info, Cfgfind_res d)
    {
        UILabel _name = node.Find("Name").GetComponent<UILabel>();
        UILabel _count = node.Find("Count").GetComponent<UILabel>();

        Transform _finObj = node.Find("Finish");
        Transform ButtonGold = node.FindChild("ButtonGold");
        Transform ButtonDiamond = node.FindChild("ButtonDiamond");

        Transform grid = node.FindChild("grid");

        UILabel _cost = node.FindChild("Cost").GetComponent<UILabel>();

        _name.text = d.name;

        int count = 0;
        int expNum = 0;
        // For ac_id 12 the count label shows 1 whenever times remain, and exp is half of m_number
        // by integer division, so 7 gives 3. A positive result is cached in NeverShopExp; a result
        // of 0 (m_number 0 or 1) falls back to the value cached earlier.
        if (d.ac_id == 12)
        {
            _count.text = info.m_number > 0 ? string.Format(TextManager.GetText_S(TextDef.refindResPanelCount), 1) : "";
            expNum = info.m_number / 2;
            if (expNum > 0)
            {
                DailyActiveManager.Instance.NeverShopExp = expNum;
            }
            else
            {
                expNum = DailyActiveManager.Instance.NeverShopExp;
            }
        }
        else
        {
            _count.text = info.m_number > 0 ? string.Format(TextManager.GetText_S(TextDef.refindResPanelCount), info.m_number) : "";
            expNum = d.reward_exp;
        }
        //add exp item
        if (expNum != 0)
        {
            Cfgitem _exp = Cfgitem.GetFromDict(1);
            Transform ng = grid.Find(count.ToString());
            if (ng == null)
                ng = GoodGrid.Create(_exp, expNum).transform;
            ng.name = count.ToString();
            ng.parent = grid;
            ng.localPosition = Vector3.zero;
            ng.localRotation = UnityEngine.Quaternion.identity;
            ng.localScale = Vector3.one;
            ng.gameObject.layer = grid.gameObject.layer;
            count++;
        }
        //add money item
        int moneyNum = 0;//奖励的绑钻数量

        // Only type_number[0][1] is read; the checks let a missing or short first row leave
        // moneyNum at 0, so no slot is added.
        if (d.type_number != null && d.type_number.Length > 0 && d.type_number[0] != null && d.type_number[0].Length >= 2)
        {
            moneyNum = d.type_number[0][1];//好像策划只在这个位置配了一条数据，要是多的话，就超过acrive的数量了
        }
        if (moneyNum != 0)
        {
            //绑钻的id是4
            Cfgitem mo = Cfgitem.GetFromDict(4);
            Transform ng = grid.Find(count.ToString());
            if (ng == null)
                ng = GoodGrid.Create(mo, moneyNum).transform;
            ng.name = count.ToString();
            ng.parent = grid;
            ng.localPosition = Vector3.zero;
            ng.localRotation = UnityEngine.Quaternion.identity;
            ng.localScale = Vector3.one;
            ng.gameObject.layer = grid.gameObject.layer;
            count++;
        }
        //add continue item
        //创建cinfigitem数据
        if (d.ext_item.Length > 0)
        {
            Cfgitem config = null;
            int itemID = 0;
            int itemNum = 0;
            for (int i = 0; i < d.ext_item.Length; i++)
            {
                itemID = d.ext_item[i][0];
                itemNum = d.ext_item[i][1];

                // IDs below 30000 are looked up in Cfgitem, matching the split in OnButtonRefind;
                // other IDs never create a slot and are shown only if a slot with this index
                // already exists.
                bool isItem = itemID < 30000;
                Transform ng = grid.Find(count.ToString());
                if (isItem)
                {
                    config = Cfgitem.GetFromDict(itemID);
                }
                if (isItem && config != null && ng == null)
                {
                    ng = GoodGrid.Create(config, itemNum).transform;
                }
                // When no slot exists, count is not advanced, so the next item takes this slot
                // name.
                if (ng == null) continue;

                ng.name = count.ToString();
                ng.gameObject.SetActive(true);
                ng.transform.Find("Bind").gameObject.SetActive(false);

                ng.parent = grid;
                ng.localPosition = Vector3.zero;
                ng.localRotation = UnityEngine.Quaternion.identity;
                ng.localScale = Vector3.one;
                ng.gameObject.layer = grid.gameObject.layer;

                count++;
            }
        }

        // True when the entry still has times left; the Finish marker is shown only when m_number
        // is 0.
        bool finish = info.m_number > 0;

        UIEventListener.Get(ButtonGold.gameObject).onClick = OnButtonRefind;
        UIEventListener.Get(ButtonDiamond.gameObject).onClick = OnButtonRefind;

        UIEventListener.Get(ButtonGold.gameObject).parameter = info;
        UIEventListener.Get(ButtonDiamond.gameObject).parameter = info;

        UICustomDataHolder.Get(ButtonGold.gameObject).data = d;
        UICustomDataHolder.Get(ButtonDiamond.gameObject).data = d;

        _finObj.gameObject.SetActive(!finish);
        if (finish)
        {
            ButtonDiamond.gameObject.SetActive(isMoneyRefindRes);
            ButtonGold.gameObject.SetActive(!isMoneyRefindRes);
            _cost.gameObject.SetActive(isMoneyRefindRes);
            Cfgfind_res res = Cfgfind_res.Get((int)info.m_id);
            if (d.ac_id == 12)
            {
                // For ac_id 12 the cost scales with the times left and is rounded up: m_number 1,
                // max_times 3 and use_diamond 10 give 1/3 * 10 = 3.33, shown as 4. res is looked
                // up with the same id as d. OnButtonRefind repeats this formula for the confirm
                // text, so both must change together.
                _cost.text = ((int)Math.Ceiling((float)info.m_number / res.max_times * res.use_diamond)).ToString();
            }
            else
            {
                _cost.text = res.use_diamond.ToString();
            }
        }
        else
        {
            // With no times left, the cost and both buttons are hidden whatever the toggle says.
            _cost.gameObject.SetActive(finish);
            ButtonGold.gameObject.SetActive(finish);
            ButtonDiamond.gameObject.SetActive(finish);
        }

        // Reposition lays out the grid's slots after they were added or reused above.
        grid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Returns true for an empty list or when no entry has m_number above 0. It returns false for
    /// null, which DisplayRefindList then draws as a visible empty list.
    /// </summary>
    bool NoRefindTimes(List<RefindResInfo> ary)
    {
        if (ary == null) return false;
        for (int i = 0; i < ary.Count; i++)
        {
            if (ary[i].m_number > 0)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Does nothing on an empty list. With isDouble the num of every preview item is doubled in
    /// place before the item panel opens.
    /// </summary>
    void SignItemShow(bool isDouble = false)
    {
        if (signItemList == null || signItemList.Count <= 0)
            return;

        if (isDouble)
        {
            foreach (var item in signItemList)
            {
                item.num *= 2;
            }
        }

        SpicalShowPanel.ItemShowOrdinary(() =>
        {
            ItemShowPanel.OpenWithList(signItemList, false);
        });
    }

    /// <summary>
    /// Both card buttons land here and are told apart by the object name "ButtonGold". The preview
    /// list is built first from the Cfgfind_res on the button, taking quality from Cfgitem for IDs
    /// below 30000 and from Cfgequipment otherwise. Gold sends m_type 0 at once and shows the plain
    /// preview. Diamond computes the cost and asks for confirmation, and only then sends m_type 1
    /// and shows the doubled preview.
    /// </summary>
    void OnButtonRefind(GameObject go)
    {
        EventSound.play("ui_normal_click3");
        signItemList.Clear();

        //点击钻石找回的消耗钻石数量表现，先自行计算一个消耗值，替代得到最终数值,不然会发生技能动画和飘字同时出现的非正常现象。
        Cfgfind_res res = UICustomDataHolder.Get(go).data as Cfgfind_res;
        if (res != null && res.ext_item != null && res.ext_item.Length > 0)
        {
            int itemID;
            for (int i = 0; i < res.ext_item.Length; i++)
            {
                Goods.ShowItemInfo info = new Goods.ShowItemInfo();
                info.id = (uint)res.ext_item[i][0];
                info.num = (ushort)res.ext_item[i][1];
                //新加入的怎么可能是绑定的

                info.isBind = 0;

                itemID = res.ext_item[i][0];
                //判断是道具还是装备。
                if (itemID < 30000)
                {
                    Cfgitem _equip = Cfgitem.GetFromDict(itemID);
                    info.quality = (byte)_equip.quality;
                }
                else
                {
                    Cfgequipment _equip = Cfgequipment.GetFromDict(itemID);
                    info.quality = (byte)_equip.QualityType;
                }

                signItemList.Add(info);
            }
        }

        var info1 = UIEventListener.Get(go).parameter as RefindResInfo;
        m_tempID = info1.m_id;

        if (go.name == "ButtonGold")
        {
            U2GS_RefindResOne req = new U2GS_RefindResOne();
            req.m_id = m_tempID;
            req.m_type = 0;

            Network.Networker.Instance.SendMessage(req);
            SignItemShow(false);
        }
        else
        {
            // Stays 0 when the entry has no config row, so the dialog then asks for a cost of 0.
            int consumeValue = 0;
            Cfgfind_res data = Cfgfind_res.Get((int)m_tempID);
            if (data != null)
            {
                if (data.ac_id == 12)
                {
                    consumeValue = (int)Math.Ceiling((float)info1.m_number / data.max_times * data.use_diamond);
                }
                else
                {
                    consumeValue = data.use_diamond;
                }
            }
            ButtonInformation okButton = new ButtonInformation();
            okButton.buttonName = TextManager.Instance.GetTextConfirm();
            okButton.buttonFunc = () =>
            {
                var localPlayer = WorldState.activeScene.GetLocalPlayer();
                // The cost is fixed when the dialog opens, while the balances are read when OK is
                // pressed.
                var value = consumeValue;
                //检查钱数量,兼容绑钻
                var playerDiamond = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.Diamond);
                var playerBindDiamond = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.BindDiamond);
                // Each balance is compared with the cost on its own, not summed: a cost of 30 with
                // 20 diamonds and 20 bind diamonds fails and shows the not-enough message with 30.
                if (value <= playerDiamond || value <= playerBindDiamond)
                {
                    U2GS_RefindResOne req = new U2GS_RefindResOne();
                    req.m_id = m_tempID;
                    req.m_type = 1;

                    Network.Networker.Instance.SendMessage(req);
                    SignItemShow(true);
                }
                else
                {
                    var text = TextManager.GetText_S(TextDef.recharge_monthcard_buy_diamond_not_enought);
                    text = string.Format(text, value);
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, text, null, null, 0, MsgPriority.Low, true);

                }
            };

            ButtonInformation cancelButton = new ButtonInformation();
            cancelButton.buttonName = TextManager.Instance.GetTextCancel();
            cancelButton.buttonFunc = null;

            var strText = string.Format(TextManager.GetText_S(TextDef.refindResConfirm), consumeValue);
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, strText, okButton, cancelButton, 0, MsgPriority.Low, true);
        }
    }


    /// <summary>
    /// Both helpers send m_type 1 requests; ComfirmBuyOne targets m_tempID, so it depends on a
    /// button having been clicked first.
    /// </summary>
    void ComfirmBuyAll()
    {
        U2GS_RefindResAll req = new U2GS_RefindResAll();

        req.m_type = 1;
        Network.Networker.Instance.SendMessage(req);
    }

    void ComfirmBuyOne()
    {
        U2GS_RefindResOne req = new U2GS_RefindResOne();

        req.m_id = m_tempID;
        req.m_type = 1;

        Network.Networker.Instance.SendMessage(req);
    }

    /// <summary>
    /// Clears onClick before adding func, so repeated calls replace the handler instead of stacking
    /// it; a null func leaves the switch with no click handler.
    /// </summary>
    void AccessCheckBoxClickFunc(GameObject go, UIEventListener.VoidDelegate func)
    {
        if (go != null)
        {
            var switchObj = go.transform.FindChild("Switch").gameObject;

            if (switchObj != null)
            {
                UIEventListener.Get(switchObj).onClick = null;
                if (func != null)
                    UIEventListener.Get(switchObj).onClick += func;
            }
        }
    }

    /// <summary>
    /// Returns 1 for an on toggle and 0 for an off one. It falls back to 1 when the object, the
    /// child or the UIToggle is missing, which the click handler treats as diamond mode.
    /// </summary>
    int GetCheckBoxState(GameObject go)
    {
        if (go != null)
        {
            var switchObj = go.transform.FindChild("Switch").gameObject;

            if (switchObj != null)
            {
                var toggle = switchObj.GetComponent<UIToggle>();
                if (toggle != null)
                {
                    if (toggle.value == true)
                    {
                        return 1;
                    }
                    if (toggle.value == false)
                    {
                        return 0;
                    }
                }
            }
        }
        return 1;
    }
}
