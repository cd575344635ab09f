/*
 * Home menu panel. Opening it reuses an existing instance or loads one. Once its UI resources
 * load, it binds the close button and four menu buttons and asks HomeManager for the player's home
 * info. The info and friends buttons open further panels, and the hang button sends an enter-home
 * message for the player's own role.
 */
using UnityEngine;

public class HomePanel : UIScene {

	GameObject closeBtn;
	GameObject infoBtn;
	GameObject levelBtn;
	GameObject friendBtn;
	GameObject hangBtn;

	public static HomePanel Open()
	{
		// The lookup passes false, and a found panel is re-activated, so a hidden instance is
		// shown again instead of being loaded a second time.
		HomePanel panel = Common.UIManager.Instance.FindUISceneByType<HomePanel>(false);
		if (panel == null)
			panel = Common.UIManager.Instance.OpenScene<HomePanel>("UI/Panel/Home/HomePanel");
		else
			panel.gameObject.SetActive(true);
		
		return panel;
	}

	protected override void OnUIResLoaded()
	{
		closeBtn = rootTransform.Find ("Static/ButtonClose").gameObject;
		UIEventListener.Get(closeBtn).onClick = OnClick_Close;

		infoBtn = rootTransform.Find("btns/infoBtn").gameObject;
		levelBtn = rootTransform.Find("btns/levelBtn").gameObject;
		friendBtn = rootTransform.Find("btns/friendBtn").gameObject;
		hangBtn = rootTransform.Find("btns/hangBtn").gameObject;

		UIEventListener.Get(infoBtn).onClick = ClickInfoBtn;
		UIEventListener.Get(levelBtn).onClick = ClickLevelBtn;
		UIEventListener.Get(friendBtn).onClick = ClickFriendBtn;
		UIEventListener.Get(hangBtn).onClick = ClickHangBtn;

		PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;
		// When role properties are missing, the request goes out with role id 0.
		Singleton<HomeManager>.Instance.RequestHomeInfo( props == null ? 0 : props.GetBaseProp<ulong>( RolebaseAttribute.RoleID ) , true );
	}

	protected override void OnPreDestroy()
	{
	}
	
	void OnClick_Close(GameObject go)
	{
		Common.UIManager.Instance.CloseScene(this);
	}

	void ClickInfoBtn(GameObject go)
	{
		HomeInfoPanel.Open( HomeInfoPanel.PanelType.Info );
	}
	void ClickLevelBtn(GameObject go)
	{

	}
	void ClickFriendBtn(GameObject go)
	{
		HomeFriendsPanel.Open();
	}
	void ClickHangBtn(GameObject go)
	{
		// Flag 1 is the same value VisitItem sends for a friend's home. Here the role id is the
		// player's own, or 0 when properties are absent.
		Network.Messages.U2GS_EnterHome msg = new Network.Messages.U2GS_EnterHome();
		PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;
		msg.m_roleID = props == null ? 0 : props.GetBaseProp<ulong>( RolebaseAttribute.RoleID );
		Debug.LogError("send U2GS_EnterHome:" + msg.m_roleID);
		msg.m_flag = 1;
		Network.Networker.Instance.SendMessage(msg);
	}
}
