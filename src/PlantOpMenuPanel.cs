/*
 * Shows the action menu for one planted furniture item. OpenWith finds or opens the panel, stores
 * the area id and furniture uid, and calls UpdateUI, which loads the plant, furniture and plant
 * config into fields and sets the health marker and label. Update then refreshes the name and
 * stage labels every three seconds, using GetPlantStatusType to work out the growth stage from
 * elapsed game time against the config's growtime entries. Button clicks pick an operation type,
 * and SendOpMsg or ClickFertilizationHandler sends a HomePlantOperate request for the plant's item
 * uid. Closing the panel clears the furniture choose effect.
 */
using System.Linq;
using UnityEngine;

public class PlantOpMenuPanel : UIScene {

    int areaId;
    ulong furnitureUid;

    /// <summary>
    /// When an instance already exists it is reused, so the area id and uid are overwritten and
    /// UpdateUI reloads plant data for the new uid on every call.
    /// </summary>
    public static PlantOpMenuPanel OpenWith(int _areaId, ulong furnitureUid) {
        PlantOpMenuPanel plantOpMenuPanel = Common.UIManager.Instance.FindUISceneByType<PlantOpMenuPanel>();
        if (plantOpMenuPanel == null) {
            plantOpMenuPanel = Common.UIManager.Instance.OpenScene<PlantOpMenuPanel>("UI/Panel/Home/PlantOpMenuPanel");
        } else {
            plantOpMenuPanel.gameObject.SetActive(true);
        }
        plantOpMenuPanel.areaId = _areaId;
        plantOpMenuPanel.furnitureUid = furnitureUid;
        plantOpMenuPanel.UpdateUI();
        return plantOpMenuPanel;
    }

    GameObject goFertilization;
    UILabel plantInfo;
    UILabel furnInfo;
    UILabel stageInfo;

    protected override void OnUIResLoaded() {
        goFertilization = rootTransform.Find("Fertilization").gameObject;
        plantInfo = rootTransform.Find("PlantInfo").GetComponent<UILabel>();
        furnInfo = rootTransform.Find("FurnInfo").GetComponent<UILabel>();
        stageInfo = rootTransform.Find("StageInfo").GetComponent<UILabel>();
        UIEventListener.Get(rootTransform.Find("SpBg").gameObject).onClick = ClickBgHandler;
        // Btn1 to Btn5 share ClickBtnHandler. The loop index is stored as the listener parameter
        // so the handler can tell them apart: 1 water, 2 fertilizer toggle, 3 KillAgain, 4 uproot,
        // 5 weeding.
        for (int i = 1; i < 6; i++) {
            UIEventListener btnEvent = UIEventListener.Get(rootTransform.Find("Btn" + i).gameObject);
            btnEvent.parameter = i;
            btnEvent.onClick = ClickBtnHandler;
        }
        UpdateFertilization();
    }

    /// <summary>
    /// Countdown in seconds. UpdateUI resets it to 0 so the next Update refreshes the labels at
    /// once.
    /// </summary>
    float updateDelta = 0;

    private void Update() {
        updateDelta -= Time.deltaTime;
        if (updateDelta > 0)
            return;
        // Adding instead of assigning keeps the refresh period close to three seconds when a frame
        // overshoots: -0.2 becomes 2.8.
        updateDelta += 3;

        int type = GetPlantStatusType();
        string stageText = "";
        switch (type) {
        case 0:
        case 1:
            // In stages 0 and 1 this shows the minutes left until the first two growtime entries
            // have elapsed. It stays 1 when the plant, the config or two growtime entries are
            // missing.
            int needTime = 1;
            if (plant != null && cfg != null) {
                if (cfg.growtime.Length >= 2) {
                    // The time difference is divided by 60 to get whole minutes, matching
                    // growtime, which GetPlantStatusType also treats as minutes. Example: growtime
                    // {30, 90} with 50 minutes passed gives needTime 70.
                    int passedTime = (int)((GameTime.GetCurTime - plant.m_time) / 60);
                    needTime = cfg.growtime[0] + cfg.growtime[1] - passedTime;
                }
            }
            // Clamped to at least one minute so an overdue stage never shows zero or a negative
            // time.
            needTime = needTime < 1 ? 1 : needTime;

            // Integer division truncates, so 70 minutes shows as 1 hour and 119 minutes also shows
            // as 1.
            if (needTime > 60) {
                int lastHour = needTime / 60;
                stageText = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_plants1), lastHour);
            } else {
                stageText = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_plants2), needTime);
            }
            break;
        case 2:
            stageText = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_plants4), cfg.name);
            break;
        case 3:
            stageText = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_plants5), cfg.name);
            break;
        }

        furnInfo.text = furniture.Name;
        plantInfo.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_plants6), cfg.name);
        stageInfo.text = stageText;
    }

    Network.Messages.Plant plant;
    Furniture.FurnitureBase furniture;
    Database.Cfghome_plants cfg;

    void UpdateUI() {
        plant = Singleton<HomeManager>.Instance.GetPlant(furnitureUid);
        furniture = Singleton<Furniture.FurnitureDataManager>.Instance.GetFurnitureByUid(furnitureUid);
        cfg = (plant == null) ? null : Database.Cfghome_plants.Get(plant.m_id);
        plantInfo = rootTransform.Find("PlantInfo").GetComponent<UILabel>();
        furnInfo = rootTransform.Find("FurnInfo").GetComponent<UILabel>();
        stageInfo = rootTransform.Find("StageInfo").GetComponent<UILabel>();
        plantInfo.text = "";
        furnInfo.text = "";
        stageInfo.text = "";
        updateDelta = 0;

        // The plants_healthstatus thresholds are read as ascending: health below levels[0] gives
        // State_2, below levels[1] gives State_1, otherwise State_0.
        int[] levels = Database.Cfgglobalsetup.GetIntArray("plants_healthstatus");
        UISprite spHealthy = rootTransform.Find("SpStatus").GetComponent<UISprite>();
        if (plant.m_health < levels[0])
            spHealthy.spriteName = "State_2";
        else if (plant.m_health < levels[1])
            spHealthy.spriteName = "State_1";
        else
            spHealthy.spriteName = "State_0";
        // Maps health 0..100 onto x positions -25..275. For example, health 50 places the marker
        // at x 125.
        spHealthy.transform.localPosition = new Vector3(plant.m_health / 100.0f * 300 - 25, 75, 0);

        UILabel lblStatus = rootTransform.Find("LblStatus").GetComponent<UILabel>();
        lblStatus.text = plant.m_health.ToString();
    }

    /// 0 育苗期 1 生长期 2 成熟期 3 慢死中
    int GetPlantStatusType() {
        // Reads the plant and cfg fields set by UpdateUI and returns 0 when either is missing.
        if (plant == null || cfg == null)
            return 0;
        // 时间过去了
        long timeSpan = (long)GameTime.GetCurTime - plant.m_time;
        // 是否在生长期
        int type = 0;
        // Each growtime entry is a stage length in minutes. The loop subtracts them in order and
        // counts the stages fully passed, stopping at a -1 entry or a negative remainder. Example:
        // growtime {30, 90, -1} after 100 minutes goes 6000 to 4200 (type 1), then below zero, so
        // the result is 1.
        for (int i = 0; i < 3; i++) {
            if (cfg.growtime[i] == -1)
                break;
            timeSpan -= cfg.growtime[i] * 60L;
            if (timeSpan < 0)
                break;
            type += 1;
        }
        // 是否在慢死状态
        if (plant.m_health <= 0) {
            type = 3;
        }
        return type;
    }

    void UpdateFertilization() {
        // Only the first two fertilizer configs fill the slots SpItem1 and SpItem2. With fewer
        // items, the remaining slot is left as it is.
        System.Collections.Generic.List<Database.Cfgitem> cfgitems = Database.Cfgitem.GetByType((int)Backpack.Type.Fertilizer);
        for (int i = 0; i < 2; i++) {
            if (cfgitems.Count <= i)
                break;
            Transform trItem = goFertilization.transform.FindChild("SpItem" + (i + 1));
            UISprite spItem = trItem.FindChild("SpIcon").GetComponent<UISprite>();
            UILabel lblName = trItem.FindChild("LblName").GetComponent<UILabel>();
            UILabel lblCost = trItem.FindChild("LblCost").GetComponent<UILabel>();
            UIResourPath.SetAllIcon(ResourceType.Item, spItem, cfgitems[i].iconPath.ToString());
            lblName.text = cfgitems[i].name;
            lblCost.text = cfgitems[i].price + Locale.TextManager.GetText_S(Locale.TextDef.role_gold);
            UIEventListener btnEvent = UIEventListener.Get(trItem.gameObject);
            btnEvent.parameter = cfgitems[i].id;
            // ClickFertilizationHandler unboxes the parameter as ushort, which works only when the
            // stored value is a boxed ushort.
            btnEvent.parameter = (ushort)cfgitems[i].id;
            btnEvent.onClick = ClickFertilizationHandler;
        }
    }

    protected override void OnPreDestroy() {
        Furniture.FurnitureManager.Instance.ClearChooseEffect();
    }

    void ClickBgHandler(GameObject obj) {
        Common.UIManager.Instance.CloseScene(this);
    }

    /// <summary>
    /// Sends a Fertilize request with the chosen fertilizer id for the plant held in the field set
    /// by UpdateUI, then closes the panel.
    /// </summary>
    void ClickFertilizationHandler(GameObject obj) {
        UIEventListener btnEvent = UIEventListener.Get(obj);
        Network.Messages.U2GS_HomePlantOperate_Request msg = new Network.Messages.U2GS_HomePlantOperate_Request();
        msg.m_areaType = (byte)areaId;
        msg.m_homeID = Singleton<HomeManager>.Instance.GetCurrMapHomeInfo().m_homeID;
        msg.m_itemUid = plant.m_itemUid;
        msg.m_itemID = (ushort)btnEvent.parameter;
        msg.m_operateType = (byte)Network.PlantOperate.Fertilize;
        Network.Networker.Instance.SendMessage(msg);
        Common.UIManager.Instance.CloseScene(this, true);
    }

    byte operateType;

    void ClickBtnHandler(GameObject obj) {
        UIEventListener btnEvent = UIEventListener.Get(obj);
        int btnIndex = (int)btnEvent.parameter;
        var plant = Singleton<HomeManager>.Instance.GetPlant(furnitureUid);
        Database.Cfghome_plants cfg = (plant == null) ? null : Database.Cfghome_plants.Get(plant.m_id);
        int type = GetPlantStatusType();
        // In the mature stage, buttons 1 to 3 are refused with a prompt and the panel stays open.
        if (type == 2 && (btnIndex == 1 || btnIndex == 2 || btnIndex == 3)) {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.home_plants_forbidden1));
            return;
        }
        // Button 2 has no case here. operateType keeps its earlier value, but the fertilizer
        // branch below returns before that value is used.
        switch (btnIndex) {
        case 1: // 浇水
            operateType = (byte)Network.PlantOperate.Water;
            break;
        case 3:
            operateType = (byte)Network.PlantOperate.KillAgain;
            break;
        case 4: // 铲除
            operateType = (byte)Network.PlantOperate.Uproot;
            break;
        case 5: // 除草
            operateType = (byte)Network.PlantOperate.RemoveWeed;
            break;
        }

        // Toggles the fertilizer sub-panel and returns without closing the menu.
        if (btnIndex == 2) {// 肥料
            goFertilization.SetActive(!goFertilization.activeSelf);
            return;
        } else if (btnIndex == 4) {// 铲除
            // Uses the local cfg looked up in this handler for the plant name shown in the
            // confirmation text.
            string msg = Locale.TextManager.GetText_S(Locale.TextDef.home_plants_clean) + cfg.name + " ？";
            ConfirmPanel.CallbackDelegate onConfirm = (isOk) => {
                if (isOk) {
                    SendOpMsg();
                }
            };
            ConfirmPanel.OpenWith(msg, onConfirm);
        } else {
            SendOpMsg();
        }
        // The menu is closed right after the confirm panel opens, so a confirmed uproot calls
        // SendOpMsg on this instance after CloseScene has been requested.
        Common.UIManager.Instance.CloseScene(this, true);
    }

    /// <summary>
    /// Relies on operateType being set by ClickBtnHandler beforehand and on the plant field loaded
    /// by UpdateUI.
    /// </summary>
    void SendOpMsg() {
        Network.Messages.U2GS_HomePlantOperate_Request msg = new Network.Messages.U2GS_HomePlantOperate_Request();
        msg.m_areaType = (byte)areaId;
        msg.m_homeID = Singleton<HomeManager>.Instance.GetCurrMapHomeInfo().m_homeID;
        msg.m_itemUid = plant.m_itemUid;
        msg.m_operateType = operateType;
        Network.Networker.Instance.SendMessage(msg);
    }
}
