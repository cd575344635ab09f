/*
 * Renames the player's own home. The input starts with the current home name and the rename cost
 * is read from global setup. OK validates the text through CheckLabel, which shows a prompt for
 * each failure, and sends the change request and closes only when the check passes.
 */
using UnityEngine;
using Network;
using Network.Messages;
using Common;

public class HomeEditNamePanel:UIScene {
    
	private GameObject okBtn;
	private GameObject cancelBtn;
	private UISprite costIcon;
	private UILabel costLabel;
	private UILabel inputName;
	
	/// <summary>
	/// A panel that already exists is reactivated instead of opening a second one.
	/// </summary>
	public static HomeEditNamePanel Open ()
	{
		HomeEditNamePanel panel = UIManager.Instance.FindUISceneByType<HomeEditNamePanel>(false);
		if(panel == null)
		{
			//新开窗口
			panel = UIManager.Instance.OpenScene<HomeEditNamePanel>("UI/Panel/Home/HomeEditNamePanel", true, true);
		}
		else
		{
			//已开启窗口
			panel.gameObject.SetActive(true);
		}
		
		return panel;
	}
    protected override void OnUIResLoaded() {
		
		okBtn = rootTransform.Find("okBtn").gameObject;
		UIEventListener.Get(okBtn).onClick = ClickOk;	
		
		cancelBtn = rootTransform.Find("cancelBtn").gameObject;
		UIEventListener.Get(cancelBtn).onClick = ClickCancel;
		
		costIcon = rootTransform.Find("cost/icon").GetComponent<UISprite>();
		costLabel = rootTransform.Find("cost/value").GetComponent<UILabel>();
		
		inputName = rootTransform.Find("InputName/Label").GetComponent<UILabel>();
		// Prefills the input with the current name, so pressing OK without editing resends the
		// same name.
		inputName.text = Singleton<HomeManager>.Instance.GetMyHomeInfo().m_homeName;

        // The home_namefix array must have at least two entries; the second is shown as the cost.
        int[] cost = Database.Cfgglobalsetup.GetIntArray("home_namefix");
        costLabel.text = cost[1].ToString();
	}

    protected override void OnPreDestroy() {
		
	}
	void OnClick_Close(GameObject go)
	{
		UIManager.Instance.CloseScene(this);
	}
    /// <summary>
    /// Returns false with a prompt for an empty name or for one containing a sensitive word,
    /// checked in that order, and leaves the panel open.
    /// </summary>
    bool CheckLabel()
	{
		string inputString = inputName.text;
		if(inputString.Length == 0)
		{
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
			                                                Locale.TextManager.GetText_S(Locale.TextDef.common_inputName_Message),
			                                                null,
			                                                null,
			                                                0,
			                                                MsgPriority.Low,
			                                                true, true);
			return false;
		}
		if(Database.Cfgoffstringingame.IsContainsSensitiveWord(inputString))
		{
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
			                                                Locale.TextManager.GetText_S(Locale.TextDef.pet_rename_has_invalid_word),
			                                                null,
			                                                null,
			                                                0,
			                                                MsgPriority.Low,
			                                                true, true);
			return false;
		}
		
		return true;
	}
	void ClickOk(GameObject go)
	{
		if(CheckLabel())
		{
			HomeManager hm = Singleton<HomeManager>.Instance;
			// Without a HomeManager or the player's home info, nothing is sent and the panel stays
			// open.
			if(hm == null || hm.GetMyHomeInfo() == null)
				return;
			U2GS_ChangeHomeName msg = new U2GS_ChangeHomeName();
			msg.m_homeID = hm.GetMyHomeInfo().m_homeID;
			msg.m_homeName = inputName.text;
			// The panel closes right after sending; the rename result is not awaited here.
			Networker.Instance.SendMessage(msg);
			UIManager.Instance.CloseScene(this);
		}
    }
	
	void ClickCancel(GameObject go)
	{
		UIManager.Instance.CloseScene(this);
	}
}
