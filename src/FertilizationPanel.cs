/*
 * Lists the items of config type 32 with their gold price and, when one is chosen, sends a plant
 * operation for the area and block given to OpenWith. Rows are built from the List/Item template:
 * it is filled, cloned and positioned once per item. Each clone's icon shows the item tooltip and
 * its button sends the request. areaId and blockIndex are stored on the panel and read only at
 * click time.
 */
using UnityEngine;
using System.Collections.Generic;
using UICommon;
using Network.Messages;
using Network;
using Common;

public class FertilizationPanel:UIScene {
    int areaId;
    int blockIndex;
    /// <summary>
    /// A panel that already exists is reactivated rather than reopened, and its area and block are
    /// replaced by the new values.
    /// </summary>
    public static FertilizationPanel OpenWith(int _areaId, int _blockIndex) {
        FertilizationPanel panel = UIManager.Instance.FindUISceneByType<FertilizationPanel>(false);
        if(panel == null) {
            panel = UIManager.Instance.OpenScene<FertilizationPanel>("UI/Panel/Home/FertilizationPanel", false, true);
        } else {
            panel.gameObject.SetActive(true);
        }
        panel.areaId = _areaId;
        panel.blockIndex = _blockIndex;
        return panel;
    }
    protected override void OnUIResLoaded() {
        UIEventListener.Get(rootTransform.Find("SpBg").gameObject).onClick = ClickBgHandler;

        Transform tsListRoot = rootTransform.Find("List");
        Transform tsItem = rootTransform.Find("List/Item");

        UISprite spIcon = tsItem.Find("Icon").GetComponent<UISprite>();
        UISprite spCostType = tsItem.Find("CostType").GetComponent<UISprite>();
        UILabel lblName = tsItem.Find("LblName").GetComponent<UILabel>();
        UILabel lblCost = tsItem.Find("LblCost").GetComponent<UILabel>();

        List<Database.Cfgitem> seedItems = Database.Cfgitem.GetByType(32);
        for (int i = 0; i < seedItems.Count; i++) {
            UIResourPath.SetAllIcon(ResourceType.Item, spIcon, seedItems[i].iconPath.ToString());
            lblName.text = seedItems[i].name;
            lblCost.text = seedItems[i].price.ToString();
            // Every row's cost icon is set to gold, whatever the item.
            UIResourPath.SetMoneyIcon(WealthType.Gold, spCostType);

            GameObject go = GameObject.Instantiate(tsItem.gameObject) as GameObject;
            go.SetActive(true);
            go.transform.parent = tsItem.parent;
            // Rows use 160-unit spacing from x = -207, so the third row lands at 113.
            go.transform.localPosition = new Vector3(i * 160 - 207, 0, 0);
            go.transform.localScale = Vector3.one;

            UIEventListener l = UIEventListener.Get(go.transform.Find("Icon").gameObject);
            l.parameter = seedItems[i].id;
            l.onClick = ClickIconHandler;
            l = UIEventListener.Get(go.transform.Find("Btn").gameObject);
            // Boxed as ushort to match the (ushort) cast in ClickBtnSeedHandler.
            l.parameter = (ushort)seedItems[i].id;
            l.onClick = ClickBtnSeedHandler;
        }
    }

    protected override void OnPreDestroy() {
    }

    void ClickBgHandler(GameObject obj) {
        UIManager.Instance.CloseScene(this);
    }



    void ClickIconHandler(GameObject icon) {
        UIEventListener cur = UIEventListener.Get(icon);
        BaseTips.Instance.TipsPanelShow((int)cur.parameter, icon);
    }

    void ClickBtnSeedHandler(GameObject obj) {
        UIEventListener cur = UIEventListener.Get(obj);
        U2GS_HomePlantOperate_Request msg = new U2GS_HomePlantOperate_Request();
        msg.m_areaType = (byte)areaId;
        // The home id comes from the home of the map currently shown, not from the player's own
        // home as in the feeding panel.
        msg.m_homeID = Singleton<HomeManager>.Instance.GetCurrMapHomeInfo().m_homeID;
        // The block index travels in m_itemUid and, like the area id, is truncated to a byte, so
        // values above 255 do not survive the cast.
        msg.m_itemUid = (byte)blockIndex;
        msg.m_itemID = (ushort)cur.parameter;
        msg.m_operateType = 5;
        Networker.Instance.SendMessage(msg);
        // Closes immediately after sending; this panel does not wait for a reply.
        UIManager.Instance.CloseScene(this);
    }
}
