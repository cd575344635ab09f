/*
 * Lets the player name a new home and choose its admin area from a popup filled with every Cfghome
 * row, then sends the create request. OnUIResLoaded preselects the first row, and
 * SelectLevelHandle replaces currAreaId whenever the popup selection changes, so
 * ClickCreateHandler sends the most recent choice.
 */
using UnityEngine;
using System.Collections.Generic;
using Network.Messages;
using Network;
using UICommon;
using Common;

public class CreateHomePanel : UIScene {
    int currAreaId = 1;//current selected admin area id
    UILabel lblName;
    UILabel lblArea;
    public static CreateHomePanel Open() {
        CreateHomePanel panel = UIManager.Instance.FindUISceneByType<CreateHomePanel>(false);
        if(panel == null) {
            panel = UIManager.Instance.OpenScene<CreateHomePanel>("UI/Panel/Home/CreateHomePanel", false, true);
        } else {
            panel.gameObject.SetActive(true);
        }
        return panel;
    }
    protected override void OnUIResLoaded() {
        UIEventListener.Get(rootTransform.Find("BtnClose").gameObject).onClick = ClickCloseHandler;
        UIEventListener.Get(rootTransform.Find("BtnCreate").gameObject).onClick = ClickCreateHandler;

        lblName = rootTransform.Find("LblName").GetComponent<UILabel>();

        lblArea = rootTransform.Find("PopupList/Text").GetComponent<UILabel>();
        Database.Cfghome[] homes = Database.Cfghome.GetAll();
        // Defaults to the first configured area; an empty Cfghome table makes homes[0] throw here.
        lblArea.text = homes[0].name;
        currAreaId = homes[0].id;

        PopupListEx popup = UnityUtils.RequireComponent<PopupListEx>(rootTransform.Find("PopupList").gameObject);
        List<PopupListEx.PopupData> popupList = new List<PopupListEx.PopupData>();
        for (int i = 0; i < homes.Length; i++) {
            // Each popup entry carries its area id as data, which SelectLevelHandle reads back
            // from _data[0].
            popupList.Add(new PopupListEx.PopupData(homes[i].name, homes[i].id));
        }
        popup.items = popupList;
        popup.onSelectedDelegate = SelectLevelHandle;
    }

    protected override void OnPreDestroy() {
    }

    void SelectLevelHandle(PopupListEx.PopupData data, int index) {
        lblArea.text = data._name;
        currAreaId = (int)data._data[0];
    }

    void ClickCloseHandler(GameObject obj) {
        UIManager.Instance.CloseScene(this);

        // Closing also closes an open HomeInfoPanel, so cancelling creation leaves neither panel
        // on screen.
        HomeInfoPanel panel = UIManager.Instance.FindUISceneByType<HomeInfoPanel>(false);
        if (panel != null) {
            UIManager.Instance.CloseScene(panel);
        }
    }

    void ClickCreateHandler(GameObject obj) {
        // An empty name or one with a sensitive word only shows the home_illegalname prompt and
        // keeps the panel open for another try; a valid name sends U2GS_CreateHome with the area
        // id as uint and closes.
        if(string.IsNullOrEmpty(lblName.text) || Database.Cfgoffstringingame.IsContainsSensitiveWord(lblName.text)) {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                Locale.TextManager.GetText_S(Locale.TextDef.home_illegalname),
                null, null, 0, MsgPriority.Low, true, true);
        } else {
            U2GS_CreateHome msg = new U2GS_CreateHome();
            msg.m_adminAreaID = (uint)currAreaId;
            msg.m_homeName = lblName.text;
            Networker.Instance.SendMessage(msg);
            UIManager.Instance.CloseScene(this);
        }
    }
}
