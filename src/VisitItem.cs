/*
 * One row of a home-visit list. Init caches the row's labels and sprites and binds the visit and
 * add-friend buttons, and SetData fills them from a HomeVisit record. Visiting checks the
 * decoration state, closeness and the player's own home info, then sends an enter-home message for
 * the listed role. When the player is in a team, it asks for confirmation first.
 */
using UnityEngine;
using Network.Messages;
using Network;
using Locale;

internal class VisitItem
{
	public ulong roleId;
	public Transform rootTrans;

	UILabel lblName;
	UILabel lblCost;

	UISprite shipSpr;
	GameObject goBtnAdd;

	public HomeVisit homeVisit;
	
	/// <summary>
	/// Must run before SetData, which uses the widgets cached here.
	/// </summary>
	public void Init(Transform trans)
	{
		rootTrans = trans;
		lblName = rootTrans.FindChild ("LblName").GetComponent<UILabel>();
		lblCost = rootTrans.FindChild ("LblCost").GetComponent<UILabel>();

		shipSpr = rootTrans.FindChild ("FriendShip").GetComponent<UISprite>();

		GameObject btnGo = rootTrans.FindChild("Btn").gameObject;
		UIEventListener btnLis = UIEventListener.Get (btnGo);
		btnLis.onClick = ClickVisitFriendHandler;

		this.goBtnAdd = rootTrans.FindChild ("BtnAdd").gameObject;
		UIEventListener gLis = UIEventListener.Get (this.goBtnAdd);
		gLis.onClick = ClickAddFriendHandler;
	}

	public void SetData(HomeVisit hv)
	{
		homeVisit = hv;
		roleId = hv.m_roleID;
		lblName.text = hv.m_roleName;
		// A negative closeness shows an empty label and also reveals the add-friend button.
		lblCost.text = hv.m_closeness >= 0 ? hv.m_closeness.ToString() : "";
		rootTrans.Find ("Btn/Label").GetComponent<UILabel>().text = hv.m_isdecorate ? Locale.TextManager.GetText_S(Locale.TextDef.home_building) : Locale.TextManager.GetText_S(Locale.TextDef.home_visit);
		
		InitHead(hv.m_race,hv.m_sex, hv.m_career,hv.m_head, hv.m_roleID, rootTrans.Find("Icon").GetComponent<UISprite>(), rootTrans.Find("HeadTexture").GetComponent<UITexture>());

		bool isFriend = Singleton<FriendsManager>.Instance.IsMyFriendByRoleId (hv.m_roleID);
		bool isPartner = NewMarriageManager.Instance.marrigaeInfo != null ? NewMarriageManager.Instance.marrigaeInfo.m_id == hv.m_roleID : false;
		// Partner takes precedence over friend. If the role is neither, the sprite name is empty.
		string prefix = isPartner ? "Ship_Partner" : isFriend ? "Ship_Friend" : "";
		shipSpr.spriteName = prefix;

		this.goBtnAdd.SetActive (hv.m_closeness < 0);
		prefix = hv.m_isdecorate ? Locale.TextManager.GetText_S(Locale.TextDef.home_building) : Locale.TextManager.GetText_S(Locale.TextDef.home_visit);
		rootTrans.FindChild ("Btn/Label").GetComponent<UILabel>().text = prefix;

		// While the host is decorating, the visit button's collider is disabled.
		rootTrans.FindChild("Btn").GetComponent<BoxCollider> ().enabled = !hv.m_isdecorate;
	}

	private void ClickVisitFriendHandler(GameObject go)
	{
		if (homeVisit != null && homeVisit.m_isdecorate) {
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,Locale.TextManager.GetText_S(Locale.TextDef.home_isbuilding), null, null, 0, MsgPriority.Low, true, true);
			return;
		}

		// Closeness must reach HomeManager's friendLimit. For example, with a limit of 100, a
		// closeness of 99 is refused with a prompt.
		if (homeVisit.m_closeness < Singleton<HomeManager>.Instance.friendLimit) {
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,Locale.TextManager.GetText_S(Locale.TextDef.home_friendnesslack), null, null, 0, MsgPriority.Low, true, true);
			return;
		}

		var homeMgr = HomeManager.Instance;
		if (homeMgr == null || homeMgr.GetMyHomeInfo() == null)
			return;

		// In a team, the message is sent only from the confirm button of a dialog; otherwise it is
		// sent at once. Both paths stop task target finding first.
		if (NewTeamManager.Instance.myTeamInfo != null)
		{
			ButtonInformation buttonInfo = new ButtonInformation();
			ButtonInformation buttonInfo2 = new ButtonInformation();
			string text = Locale.TextManager.GetText_S(Locale.TextDef.home_quitteam);
			buttonInfo.buttonFunc = delegate () {
				TaskManager.GetInstance().StopFindTaskTarget();
				
				U2GS_EnterHome msg = new U2GS_EnterHome();
				msg.m_roleID = homeVisit.m_roleID;
				// Flag 1 is the same value HomePanel sends for the player's own home.
				msg.m_flag = 1;
				Networker.Instance.SendMessage(msg);
			};
			buttonInfo.buttonName = Locale.TextManager.Instance.GetTextConfirm();
			buttonInfo2.buttonName = Locale.TextManager.Instance.GetTextCancel();
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, text, buttonInfo , buttonInfo2 , 0, MsgPriority.Low, true, true);
		}
		else
		{
			TaskManager.GetInstance().StopFindTaskTarget();
			
			U2GS_EnterHome msg = new U2GS_EnterHome();
			msg.m_roleID = homeVisit.m_roleID;
			msg.m_flag = 1;
			Networker.Instance.SendMessage(msg);
		}
	}

	private void ClickAddFriendHandler(GameObject go)
	{
		Singleton<FriendsManager>.Instance.RequestAddFriend(roleId);
	}
	
	/// <summary>
	/// The class icon is always set, but a cached head picture for the role replaces it when one
	/// exists.
	/// </summary>
	void InitHead(int race, int sex, int career, int head, ulong roleID, UISprite icon, UITexture headTex)
	{
		PlayerCareer.SetHeadIcon(race, sex, career, head, icon);
		Texture2D tex = Friends.RoleHeadPicManager.Instance.GetRoleHeadPic(roleID);
		if( tex != null )
		{
			icon.gameObject.SetActive(false);
			headTex.gameObject.SetActive(true);
			headTex.mainTexture = tex;
		}
		else
		{
			icon.gameObject.SetActive(true);
			headTex.gameObject.SetActive(false);
		}
	}
}
