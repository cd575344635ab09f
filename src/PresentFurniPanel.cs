/*
 * Lists the furniture in the player's furniture backpack container so one piece can be gifted to
 * the owner of another home. Open stores that home's info in a static field and finds or opens the
 * panel. OnUIResLoaded binds the widgets and Init clones the tmp template for each item that has
 * both an item and a furniture config. ClickItem tracks the selection and fills the info panel,
 * and ClickOk sends a one-unit gift request. UpdatePanel applies the server's reply by lowering
 * the shown count and removing the entry when it reaches zero.
 */
using UnityEngine;

public class PresentFurniPanel : UIScene
{
    public static PresentFurniPanel Open(Network.Messages.GS2U_HomeInfo info)
    {
        // Set before the panel is found or opened so ClickOk can read it. Being static, the value
        // persists after the panel closes.
        otherInfo = info;

        var panel = Common.UIManager.Instance.FindUISceneByType<PresentFurniPanel>();
        if (panel == null)
        {
            panel = Common.UIManager.Instance.OpenScene<PresentFurniPanel>("UI/Panel/Home/PresentFurniPanel", true, true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        return panel;
    }

    public static void Close()
    {
        var panel = Common.UIManager.Instance.FindUISceneByType<PresentFurniPanel>();
        if (panel != null)
        {
            Common.UIManager.Instance.CloseScene(panel);
        }
    }

    Transform mTran;
    GameObject closeBtn;
    UIGrid grid;
    GameObject tmp;
    UIScrollView scroll;

    GameObject okBtn;

    UILabel nameLabel;
    UILabel lv;
    UILabel stylish;
    UILabel infoLabel;
    UILabel desc;

    protected override void OnUIResLoaded()
    {
        mTran = rootTransform.Find("Anchor");
        closeBtn = mTran.Find("RightPanel/CloseBtn").gameObject;
        UIEventListener.Get(closeBtn).onClick += (o) => { Close(); };

        grid = mTran.Find("RightPanel/itemPanel/grid").GetComponent<UIGrid>();
        tmp = mTran.Find("RightPanel/tmp").gameObject;
        scroll = mTran.Find("RightPanel/itemPanel").GetComponent<UIScrollView>();

        okBtn = mTran.Find("RightPanel/sureBtn").gameObject;
        UIEventListener.Get(okBtn).onClick += ClickOk;

        nameLabel = mTran.Find("InfoPanel/Name").GetComponent<UILabel>();
        lv = mTran.Find("InfoPanel/Level").GetComponent<UILabel>();
        stylish = mTran.Find("InfoPanel/Info/stylish").GetComponent<UILabel>();
        infoLabel = mTran.Find("InfoPanel/Info/Info").GetComponent<UILabel>();
        desc = mTran.Find("InfoPanel/Info/Desc").GetComponent<UILabel>();

        Init();
    }

    void Init()
    {
        var container = Singleton<Goods.BackpackInfoManager>.Instance.GetBackpackInfoByType(Goods.ContainerType.Item_Location_Furniture);
        if (container == null)
            return;
        var dic = container.m_goodsOfUid;
        if (dic == null)
            return;

        Transform clone = null;
        Database.Cfghome_furniture furniCfg = null;
        Database.Cfgitem cfgItem = null;
        int i = 0;
        // Entries without both configs are skipped. i counts only the cloned entries, so the first
        // shown entry is selected automatically.
        foreach (var info in dic)
        {
            cfgItem = Database.Cfgitem.Get((int)info.Value.m_id);
            furniCfg = Database.Cfghome_furniture.Get((int)info.Value.m_id);
            if (furniCfg != null && cfgItem != null)
            {
                clone = NGUITools.AddChild(grid.gameObject, tmp).transform;
                clone.gameObject.SetActive(true);
                clone.name = furniCfg.id.ToString();
                UIResourPath.SetAllIcon(ResourceType.Item, clone.Find("icon").GetComponent<UISprite>(), cfgItem.iconPath.ToString());
                clone.Find("num").GetComponent<UILabel>().text = info.Value.m_count.ToString();

                // The goods info attached here is read back by ClickItem, ClickOk and UpdatePanel.
                Common.UICustomDataHolder.Get(clone.gameObject).data = info.Value;
                UIEventListener.Get(clone.gameObject).onClick += ClickItem;

                if (i == 0)
                    ClickItem(clone.gameObject);
                i++;
            }
        }
    }

    GameObject currentItem;

    void ClickItem(GameObject itemObj)
    {
        // Clicking the entry that is already selected does nothing. Otherwise the "select"
        // highlight moves from the old entry to the new one.
        if (currentItem == itemObj)
            return;
        if (currentItem != null)
        {
            currentItem.transform.Find("select").gameObject.SetActive(false);
        }
        var info = Common.UICustomDataHolder.Get(itemObj).data as Goods.GoodsInfoBase;
        currentItem = itemObj;
        itemObj.transform.Find("select").gameObject.SetActive(true);
        UpdateItemInfo(itemObj.transform, info);
    }

    void UpdateItemInfo(Transform tran, Goods.GoodsInfoBase goods)
    {
        var furniture = Database.Cfghome_furniture.Get((int)goods.m_id);
        if (furniture == null)
            return;
        nameLabel.text = furniture.name;
        var lv_cfg = Database.Cfglifeskill_info.Get(furniture.poolid);
        // The level label is empty when the furniture's pool id has no lifeskill config, and the
        // desc label is empty when home_level is 0.
        lv.text = (lv_cfg == null) ? "" : lv_cfg.level.ToString();
        stylish.text = furniture.stylish.ToString();
        infoLabel.text = Singleton<HomeManager>.Instance.GetFurnitureDesByFunction(furniture.function);
        desc.text = furniture.home_level == 0 ? "" : string.Format(
            Locale.TextManager.GetText_S(Locale.TextDef.furniture_function_desc4),
            furniture.home_level);
    }

    /// <summary>
    /// 选取物品赠送给好友
    /// </summary>
    void ClickOk(GameObject obj)
    {
        if (currentItem == null)
            return;
        var goods = Common.UICustomDataHolder.Get(currentItem).data as Goods.GoodsInfoBase;
        if (goods != null)
        {
            // Each request gifts exactly one unit, always to the Room area of the target home.
            var chose_num = 1;
            Network.Messages.U2GS_GivingFurniTrueForPartner msg = new Network.Messages.U2GS_GivingFurniTrueForPartner();
            msg.m_partherRoleID = otherInfo.m_ownerID;
            msg.m_homeID = otherInfo.m_homeID;
            msg.m_areaType = (byte)Network.HomeMapArea.Room;
            msg.m_itemID = (ushort)goods.m_id;
            msg.m_num = (ushort)chose_num;
            Network.Networker.Instance.SendMessage(msg);
        }
    }

    /// <summary>
    /// Server reply to a gift. The count is taken from the label text of the gifted item's entry, not
    /// from the backpack, and the reply's m_num is subtracted from it.
    /// </summary>
    public void UpdatePanel(Network.Messages.GS2U_GivingFurniTrueForPartnerResult msg)
    {
        Transform tran = null;
        // Finds the first entry whose item id, truncated to ushort, matches the reply.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            var child = grid.transform.GetChild(i);
            var g = Common.UICustomDataHolder.Get(child.gameObject).data as Goods.GoodsInfoBase;
            if (g != null && (ushort)g.m_id == msg.m_itemID)
            {
                tran = child;
                break;
            }
        }
        if (tran == null)
            return;
        var numLabel = tran.Find("num").GetComponent<UILabel>();

        int remaining = 0;
        // If the label fails to parse, remaining starts at 0 and the entry is removed. Example:
        // label "3" with m_num 1 leaves "2".
        int.TryParse(numLabel.text, out remaining);
        remaining -= msg.m_num;

        var info = Singleton<Goods.BackpackInfoManager>.Instance.GetGoodsByID(Goods.ContainerType.Item_Location_Furniture, msg.m_itemID);

        if (remaining <= 0)
        {
            if (currentItem == tran.gameObject)
                currentItem = null;
            // DestroyImmediate removes the entry in this frame, so Reposition and childCount below
            // already leave it out.
            DestroyImmediate(tran.gameObject);
            scroll.ResetPosition();
            grid.Reposition();
            // If the removed entry was selected, the first remaining entry becomes selected. When
            // nothing remains, the panel closes.
            if (grid.transform.childCount > 0)
            {
                if (currentItem == null)
                    ClickItem(grid.transform.GetChild(0).gameObject);
            }
            else
                Close();
        }
        else
        {
            numLabel.text = remaining.ToString();
        }
    }

    protected override void OnPreDestroy()
    {
    }

    static Network.Messages.GS2U_HomeInfo otherInfo;
}
