/*
 * Shows the seeds the player's home level allows, so one can be planted on the furniture with the
 * stored uid. OpenWith finds or opens the panel and calls SetData. Init is called from both
 * SetData and OnUIResLoaded but builds the list only once resources are loaded, the panel is open
 * and data is set, so it works in either call order. Each allowed seed is cloned from the Item
 * template: its icon opens item tips and its button sends a Plant request, then closes the panel.
 */
using UnityEngine;

public class SeedPanel : UIScene {

    int areaId;
    ulong furnitureUid;

    public static SeedPanel OpenWith(int _areaId, ulong _furnitureUid) {
        SeedPanel seedPanel = Common.UIManager.Instance.FindUISceneByType<SeedPanel>();
        if (seedPanel == null) {
            seedPanel = Common.UIManager.Instance.OpenScene<SeedPanel>("UI/Panel/Home/SeedPanel");
        } else {
            seedPanel.gameObject.SetActive(true);
        }

        seedPanel.SetData(_areaId, _furnitureUid);
        return seedPanel;
    }

    int homeLevel;

    protected override void OnUIResLoaded() {
        UIEventListener.Get(rootTransform.Find("SpBg").gameObject).onClick = ClickBgHandler;
        // The template's own widgets are filled before each Instantiate, so every clone copies
        // that seed's icon, name, cost and count.
        transItemClone = rootTransform.Find("List/Item");
        spIcon = transItemClone.Find("Icon").GetComponent<UISprite>();
        spCostType = transItemClone.Find("CostType").GetComponent<UISprite>();
        lblName = transItemClone.Find("LblName").GetComponent<UILabel>();
        lblCost = transItemClone.Find("LblCost").GetComponent<UILabel>();
        lblCount = transItemClone.Find("LblCount").GetComponent<UILabel>();
        Init();
    }

    protected override void OnPreDestroy() {
        Furniture.FurnitureManager.Instance.ClearChooseEffect();
    }

    public void SetData(int _areaId, ulong _furnitureUid) {
        areaId = _areaId;
        furnitureUid = _furnitureUid;
        setData = true;
        Init();
    }

    UISprite spIcon;
    UISprite spCostType;
    UILabel lblName;
    UILabel lblCost;
    UILabel lblCount;
    Transform transItemClone;

    bool setData = false;

    void Init() {
        // Guards against building before both the UI resources and SetData are ready, or after the
        // panel has closed.
        if (hasLoaded == false || hasClosed == true || setData == false) {
            return;
        }
        var home = Common.UIManager.Instance.FindUISceneByType<HomesteadPanel>();
        if (home != null) {
            var go = home.plantation.GetPlantTrans(furnitureUid);
        }

        homeLevel = (int)Singleton<HomeManager>.Instance.GetMyHomeInfo().m_homeLvl;

        System.Collections.Generic.List<Database.Cfgitem> cfgitems = Database.Cfgitem.GetByType((int)Backpack.Type.Seed);
        for (int i = 0; i < cfgitems.Count; i++) {
            var cfgPlant = Database.Cfghome_plants.Get(cfgitems[i].useParam1);
            // A seed is listed only when its plant config level is not above the player's home
            // level.
            if (cfgPlant.level <= homeLevel) {
                UIResourPath.SetAllIcon(ResourceType.Item, spIcon, cfgitems[i].iconPath.ToString());
                lblName.text = cfgitems[i].name;
                string price = cfgPlant.price.ToString();
                // The bag count is looked up by the plant config id.
                lblCount.text = Singleton<Goods.BackpackInfoManager>.Instance.GetItemCountInBag(cfgPlant.id).ToString();
                price += RoleDefine.GetNameOfWealthyUseType(cfgPlant.buy_type);
                lblCost.text = price;
                GameObject item = GameObject.Instantiate(transItemClone.gameObject);
                item.SetActive(true);
                item.transform.parent = transItemClone.parent;
                // The position uses the index in the full seed list, so skipped seeds leave gaps.
                // i = 0 gives x -155 and i = 1 gives x -20.
                item.transform.localPosition = new Vector3(i * 135 - 155, 0, 0);
                item.transform.localScale = Vector3.one;
                UIEventListener itemEvent = UIEventListener.Get(item.transform.Find("Icon").gameObject);
                // The icon's parameter is a boxed int for ClickIconHandler's int cast, while the
                // button's is a ushort for ClickBtnSeedHandler's ushort cast.
                itemEvent.parameter = cfgitems[i].id;
                itemEvent.onClick = ClickIconHandler;
                itemEvent = UIEventListener.Get(item.transform.Find("Btn").gameObject);
                itemEvent.parameter = (ushort)cfgitems[i].id;
                itemEvent.onClick = ClickBtnSeedHandler;
            }
        }
    }

    void ClickBgHandler(GameObject obj) {
        Common.UIManager.Instance.CloseScene(this);
    }

    void ClickIconHandler(GameObject obj) {
        UIEventListener itemEvent = UIEventListener.Get(obj);
        Singleton<UICommon.BaseTips>.Instance.TipsPanelShow((int)itemEvent.parameter, obj,
            false, null, null, null, true);
    }

    void ClickBtnSeedHandler(GameObject obj) {
        UIEventListener itemEvent = UIEventListener.Get(obj);
        Network.Messages.U2GS_HomePlantOperate_Request msg = new Network.Messages.U2GS_HomePlantOperate_Request();
        msg.m_areaType = (byte)areaId;
        // Uses the player's own home id, not the currently shown map home.
        msg.m_homeID = Singleton<HomeManager>.Instance.GetMyHomeInfo().m_homeID;
        msg.m_itemID = (ushort)itemEvent.parameter;
        msg.m_operateType = (byte)Network.PlantOperate.Plant;
        // For planting, m_itemUid carries the furniture uid, whereas the other plant operations
        // send the plant's item uid.
        msg.m_itemUid = furnitureUid;
        Network.Networker.Instance.SendMessage(msg);
        Common.UIManager.Instance.CloseScene(this, true);
    }
}
