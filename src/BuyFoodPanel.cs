/*
 * Shows a popup listing each configured zoo food with the player's bag count of it, and feeds one
 * to the pet chosen in OpenWith. OnUIResLoaded fills the template row under List/Item once per
 * Cfghome_zoofood row and clones it. Each clone's icon opens an item tooltip and its button sends
 * the feed request. The pet id is stored by OpenWith and read only when a feed button is clicked,
 * so it can be set before or after the UI resources load.
 */
using UnityEngine;
using Goods;
using UICommon;
using Network.Messages;
using Network;
using Common;

public class BuyFoodPanel:UIScene {
    int petId;
    /// <summary>
    /// Reuses a panel that already exists by reactivating it instead of opening a second copy;
    /// either way the pet id is overwritten with the latest caller's value.
    /// </summary>
    public static BuyFoodPanel OpenWith(int _petId) {
        BuyFoodPanel panel = UIManager.Instance.FindUISceneByType<BuyFoodPanel>(false);
        if (panel == null) {
            panel = UIManager.Instance.OpenScene<BuyFoodPanel>("UI/Panel/Home/BuyFoodPanel", false, true);
        } else {
            panel.gameObject.SetActive(true);
        }
        panel.petId = _petId;
        return panel;
    }
    protected override void OnUIResLoaded() {
        UIEventListener.Get(rootTransform.Find("SpBg").gameObject).onClick = ClickBgHandler;

        Transform tsListRoot = rootTransform.Find("List");
        Transform tsItem = rootTransform.Find("List/Item");

        UISprite spIcon = tsItem.Find("Icon").GetComponent<UISprite>();
        UILabel lblName = tsItem.Find("LblName").GetComponent<UILabel>();
        UILabel lblNum = tsItem.Find("LblNum").GetComponent<UILabel>();
        UILabel lblLike = tsItem.Find("LblLike").GetComponent<UILabel>();

        Database.Cfghome_zoofood[] zoofoods = Database.Cfghome_zoofood.GetAll();
        // The template's sprite and labels are written first and then cloned, so each clone
        // carries that row's values, while the template itself ends up holding the last row's
        // values.
        for (int i = 0; i < zoofoods.Length; i++) {
            Database.Cfgitem item = Database.Cfgitem.Get(zoofoods[i].give_item_id);
            UIResourPath.SetAllIcon(ResourceType.Item, spIcon, item.iconPath.ToString());
            lblName.text = item.name;
            int backpackCount = Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(zoofoods[i].give_item_id);
            lblNum.text = backpackCount.ToString();
            lblLike.text = "";

            GameObject go = GameObject.Instantiate(tsItem.gameObject) as GameObject;
            go.SetActive(true);
            go.transform.parent = tsItem.parent;
            // Clones are spaced 160 units apart from x = -207, so rows 0, 1 and 2 sit at -207, -47
            // and 113.
            go.transform.localPosition = new Vector3(i * 160 - 207, 0, 0);
            go.transform.localScale = Vector3.one;

            UIEventListener iconListener = UIEventListener.Get(go.transform.Find("Icon").gameObject);
            iconListener.parameter = zoofoods[i].give_item_id;
            iconListener.onClick = ClickIconHandler;
            iconListener = UIEventListener.Get(go.transform.Find("Btn").gameObject);
            // The button's parameter is boxed as ushort so that the (ushort) cast in
            // ClickBtnBuyHandler reads back the same type.
            iconListener.parameter = (ushort)zoofoods[i].give_item_id;
            iconListener.onClick = ClickBtnBuyHandler;
        }
    }

    bool IsLike(int[] arrUnlikePet, int petId) {
        for (int i = 0; i < arrUnlikePet.Length; i++) {
            if (arrUnlikePet[i] == petId)
                return false;
        }
        return true;
    }

    protected override void OnPreDestroy() {
    }

    void ClickBgHandler(GameObject obj) {
        UIManager.Instance.CloseScene(this);
    }

    void ClickIconHandler(GameObject obj) {
        UIEventListener cur = UIEventListener.Get(obj);
        BaseTips.Instance.TipsPanelShow((int)cur.parameter, obj);
    }

    void ClickBtnBuyHandler(GameObject obj) {
        UIEventListener cur = UIEventListener.Get(obj);
        ushort itemId = (ushort)cur.parameter;

        // Feeding needs at least one of the item in the bag; with none, the player gets the
        // zoo_no_food prompt and the panel closes without sending anything.
        int itemCount = Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(itemId);
        if (itemCount <= 0) {
            //提示[]数量不足

            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                Locale.TextManager.GetText_S(Locale.TextDef.zoo_no_food),
                null, null, 0, MsgPriority.Low, true, true);

            UIManager.Instance.CloseScene(this);
        } else {
            HomesteadPanel homePanel = UIManager.Instance.FindUISceneByType<HomesteadPanel>(false);

            // Asks the server to feed the stored pet from the player's own home, with the pet id
            // narrowed to ushort; the panel closes right after sending and does not wait for a
            // reply.
            U2GS_GetPetFood msg = new U2GS_GetPetFood();
            msg.m_homeID = Singleton<HomeManager>.Instance.GetMyHomeInfo().m_homeID;
            msg.m_petID = (ushort)petId;
            msg.m_itemID = itemId;
            msg.m_areaType = 3;
            Networker.Instance.SendMessage(msg);
            UIManager.Instance.CloseScene(this);
        }
    }
}
