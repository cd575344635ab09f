/*
 * Shows a scrollable list of guilds with a header describing one guild, and sends fast-join, join,
 * detail and next-page requests to the server. OnUIResLoaded caches the widgets, wires the buttons
 * and calls UpdateUI, which rebuilds the rows from GuildManager's list. The row whose id matches
 * currGuildId is selected through OnClickItem, which sends a detail request for that guild.
 * UpdateTopUI fills the header from a GS2U_OpenGuildForm and keeps it in currentInfo, and
 * UpdateGuildList switches a row's apply state after a join request.
 */
using UnityEngine;
using Locale;
using Network.Messages;
using Network;

namespace Guild {
	public class OtherGuildPanel : UIScene {
		/// <summary>
		/// Id of the selected guild; 0 means no guild is selected, and UpdateUI then picks the
		/// first guild in the list.
		/// </summary>
		private ulong currGuildId;

		private UISprite spIcon;
		private UILabel lblName;
		private UILabel lblMoney;
		private UILabel lblLv;
		private UILabel lblLiveness;
		private UILabel lblNum;
		private UILabel lblDesc;

		private GameObject goBtnJoin;
		private GameObject goBtnCreate;
		private GameObject goBtnReturn;

		private Transform transListRoot;
		private UIScrollView scrollView;

		private GameObject noGuildTips;
		private UISprite bgSprite;

		/// <summary>
		/// The row that currently shows its "select" marker; OnClickItem compares against it to
		/// ignore repeated clicks on the same row.
		/// </summary>
		private Transform currentClickTran = null;
		//当前显示的帮派信息
		private GS2U_OpenGuildForm currentInfo;

		/// <summary>
		/// Reuses the scene if UIManager already has one and only reactivates it; otherwise it
		/// loads the panel prefab.
		/// </summary>
		public static OtherGuildPanel Open() {
			OtherGuildPanel panel = Common.UIManager.Instance.FindUISceneByType<OtherGuildPanel>();
			if(panel == null) {
				panel = Common.UIManager.Instance.OpenScene<OtherGuildPanel>("UI/Panel/Guild/OtherGuildPanel", true, true) as OtherGuildPanel;
			}
			else
				panel.gameObject.SetActive(true);

			return panel;
		}

		protected override void OnUIResLoaded() {
			//top
			spIcon = rootTransform.Find("Top/SpLogo").GetComponent<UISprite>();
			lblName = rootTransform.Find("Top/LblName").GetComponent<UILabel>();
			lblMoney = rootTransform.Find("Top/LblMoney").GetComponent<UILabel>();
			lblLiveness = rootTransform.Find("Top/LblLiveness").GetComponent<UILabel>();
			lblNum = rootTransform.Find("Top/LblNum").GetComponent<UILabel>();
			lblLv = rootTransform.Find("Top/LblLV").GetComponent<UILabel>();
			lblDesc = rootTransform.Find("Top/LblDesc").GetComponent<UILabel>();
			//btn
			goBtnJoin = rootTransform.Find("BtnJoin").gameObject;
			goBtnCreate = rootTransform.Find("BtnCreate").gameObject;
			goBtnReturn = rootTransform.Find("BtnReturn").gameObject;
			//list
			transListRoot = rootTransform.Find("List/List");
			scrollView = transListRoot.GetComponent<UIScrollView>();
			scrollView.onDragFinished = OnDragFinished;

			noGuildTips = rootTransform.Find("noGuildTips").gameObject;

			// Row 0 is both the first row and the template that GetListChild clones, so its bg
			// height sets the row spacing.
			bgSprite = transListRoot.GetChild(0).Find("bg").GetComponent<UISprite>();

			UIEventListener.Get(goBtnJoin).onClick = (go) => {
				// Fast join is sent only while the player has no guild (guildID 0).
				if(Singleton<GuildManager>.Instance.guildID == 0) {
					U2GS_Guild_FastJoin_Request request = new U2GS_Guild_FastJoin_Request();
					Networker.Instance.SendMessage(request);
				}
			};
			UIEventListener.Get(rootTransform.Find("BtnEnter").gameObject).onClick = (go) => {
				// With no guild selected, this shows an "unselected" prompt; with a selection, it
				// shows a different system prompt and sends no request.
				if(currGuildId == 0) {
					Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.guild_enter_unselected));
				}
				else {
					Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.diamond_openTip));
				}
			};
			UIEventListener.Get(goBtnCreate).onClick = (go) => {
				CreateGuildPanel.Open();
			};

			UIEventListener.Get(rootTransform.Find("BtnReturn").gameObject).onClick = (go) => {
				Common.UIManager.Instance.CloseScene(this);
			};
			UIEventListener.Get(rootTransform.Find("Static/ButtonClose").gameObject).onClick = (go) => {
				Common.UIManager.Instance.CloseScene(this);
			};

			UpdateUI();

		}

		//刷新界面
		public void UpdateUI() {
			UpdateTopUI();
			var guildInfo = Singleton<GuildManager>.Instance;
			var guildId = guildInfo.guildID;
			goBtnCreate.SetActive(guildId == 0);
			goBtnReturn.SetActive(guildId != 0);

			//btn
			goBtnJoin.SetActive(guildId == 0);
			//list
			noGuildTips.SetActive(guildInfo.listGuildInfo.Count <= 0);

			// Defaults the selection to the first guild so the header has something to show on
			// first display.
			if(currGuildId == 0 && guildInfo.listGuildInfo.Count > 0)
				currGuildId = guildInfo.listGuildInfo[0].m_guildID;

			// The list holds every page received, so a guild's row is its place in the list: a page
			// of 10 arriving after 10 rows fills rows 10 to 19.
			int start = 0;
			GuildInfo listInfo = null;
			// start is always 0 here, so every row is hidden first and then only the rows for
			// guilds still in the list are shown again.
			if(start == 0) {
				for(int j = 0; j < transListRoot.childCount; ++j)
					transListRoot.GetChild(j).gameObject.SetActive(false);
			}
			for(int i = 0; i < guildInfo.listGuildInfo.Count; ++i) {
				listInfo = guildInfo.listGuildInfo[i];
				// Rows are named after guild ids. An existing row is reused by that name, and a
				// new guild takes the row at its list index and is renamed.
				Transform l = transListRoot.Find(listInfo.m_guildID.ToString());
				if(l == null) {
					l = GetListChild(i + start);

					l.name = listInfo.m_guildID.ToString();
				}

				var uiEventListener = UIEventListener.Get(l.gameObject);
				uiEventListener.onClick = OnClickItem;
				uiEventListener.parameter = listInfo;

				l.gameObject.SetActive(true);
				l.Find("Lbl1").GetComponent<UILabel>().text = listInfo.m_guildName;
				l.Find("Lbl2").GetComponent<UILabel>().text = listInfo.m_leaderName;
				l.Find("Lbl3").GetComponent<UILabel>().text = listInfo.m_fightForce.ToString();
				l.Find("Lbl4").GetComponent<UILabel>().text = listInfo.m_guildLevel.ToString();
				l.Find("Lbl5").GetComponent<UILabel>().text = listInfo.m_memberNumber + "/" + listInfo.m_maxMemberNumber;
				GameObject goApply = l.Find("apply").gameObject;
				Common.UICustomDataHolder.Get(goApply).data = listInfo;
				UIEventListener.Get(goApply).onClick = ClickApply;
				GameObject goFull = l.Find("full").gameObject;
				GameObject goApplyed = l.Find("applyed").gameObject;
				// The three states are exclusive and only apply while the player has no guild:
				// apply if not full and not yet requested, full if the member count equals the
				// maximum, applyed if not full and already requested. Inside a guild, all three
				// are hidden.
				goApply.SetActive(guildInfo.guildID == 0 && listInfo.m_maxMemberNumber != listInfo.m_memberNumber && listInfo.m_isRequest == 0);
				goFull.SetActive(guildInfo.guildID == 0 && listInfo.m_maxMemberNumber == listInfo.m_memberNumber);
				goApplyed.SetActive(guildInfo.guildID == 0 && listInfo.m_maxMemberNumber != listInfo.m_memberNumber && listInfo.m_isRequest == 1);

				// Selecting through OnClickItem also sends the detail request, unless this row is
				// already currentClickTran. Other rows hide their marker by scaling it to zero.
				if(currGuildId == listInfo.m_guildID)
					OnClickItem(l.gameObject);
				else
					l.Find("select").localScale = Vector3.zero;
			}
		}
		//发送申请后更新已存在的listitem
		public void UpdateGuildList(ulong id, ulong rvID = 0) {
			// A is set once the applied row is updated, and B once the withdrawn row rvID is
			// updated. When rvID is 0, B starts true, so the loop returns at the start of the
			// iteration after id is found.
			bool isFindApplyA = false;
			bool isFindApplyB = (rvID == 0);
			var guildInfo = Singleton<GuildManager>.Instance;
			for(int i = 0; i < guildInfo.listGuildInfo.Count; ++i) {
				if(isFindApplyA) {
					if(isFindApplyB) {
						return;
					}
				}
				// Rows are found by the guild id they are named after.
				Transform l = transListRoot.Find(guildInfo.listGuildInfo[i].m_guildID.ToString());
				if(l == null)
					continue;
				var uiEventListener = UIEventListener.Get(l.gameObject);
				if(guildInfo.listGuildInfo[i].m_guildID == id) {
					// The cached entry is updated as well, so a later UpdateUI keeps showing
					// "applyed".
					guildInfo.listGuildInfo[i].m_isRequest = 1;
					l.Find("apply").gameObject.SetActive(false);
					l.Find("full").gameObject.SetActive(false);
					l.Find("applyed").gameObject.SetActive(true);
					isFindApplyA = true;

				}
				if(guildInfo.listGuildInfo[i].m_guildID == rvID) {
					guildInfo.listGuildInfo[i].m_isRequest = 0;
					l.Find("apply").gameObject.SetActive(true);
					l.Find("full").gameObject.SetActive(false);
					l.Find("applyed").gameObject.SetActive(false);
					isFindApplyB = true;
				}
			}
		}
		// 添加帮派申请
		void ClickApply(GameObject applyButton) {
			// The guild was attached to the button by UpdateUI. A button without it does nothing.
			GuildInfo listInfo = Common.UICustomDataHolder.Get(applyButton).data as GuildInfo;
			if(listInfo == null) {
				return;
			}

			U2GS_RequestJoinGuild requestJoinGuild = new U2GS_RequestJoinGuild();
			requestJoinGuild.m_guildID = listInfo.m_guildID;
			Networker.Instance.SendMessage(requestJoinGuild);
		}

		//top ui
		public void UpdateTopUI(GS2U_OpenGuildForm gInfo = null) {
			if(gInfo != null) {
				currentInfo = gInfo;
			}
			// Called without an argument, the last cached details are shown only if a row has been
			// clicked. Otherwise the header shows placeholder text and the icon "ArmySign_0".
			if(gInfo == null) {
				if(currentClickTran != null && currentInfo != null) {
					gInfo = currentInfo;
				}
			}

			//top
			spIcon.spriteName = "ArmySign_" + (gInfo == null ? "0" : gInfo.m_denoter.ToString());
			lblName.text = gInfo == null ? TextManager.GetText_S(TextDef.A_4) : gInfo.m_guildName;
			lblMoney.text = gInfo == null ? TextManager.GetText_S(TextDef.A_4) : gInfo.m_resource.ToString();
			lblLiveness.text = gInfo == null ? TextManager.GetText_S(TextDef.A_4) : gInfo.m_liveness.ToString();
			lblNum.text = gInfo == null ? TextManager.GetText_S(TextDef.A_4) : gInfo.m_memberNumber.ToString();
			lblDesc.text = gInfo == null ? "" : gInfo.m_notice;
		}

		private Transform GetListChild(int index) {
			// Existing children are returned as they are, keeping whatever styling they already
			// have. Only newly cloned rows are positioned and striped below.
			if(transListRoot.childCount > index)
				return transListRoot.GetChild(index);

			Transform trans = (GameObject.Instantiate(transListRoot.GetChild(0)) as Transform);
			trans.parent = transListRoot;
			trans.localScale = Vector3.one;
			// Rows stack downward by one bg height. For example, index 3 with a height of 40 sits
			// at y = -120, shows its bg because 3 is odd, and keeps white labels. Even rows hide
			// bg and use grey labels.
			trans.localPosition = new Vector3(0, -index * bgSprite.height, 0);
			trans.Find("bg").gameObject.SetActive(index % 2 != 0);
			trans.Find("Lbl1").GetComponent<UILabel>().color = index % 2 == 0 ? new Color(0.65f, 0.65f, 0.65f) : Color.white;
			trans.Find("Lbl2").GetComponent<UILabel>().color = index % 2 == 0 ? new Color(0.65f, 0.65f, 0.65f) : Color.white;
			trans.Find("Lbl3").GetComponent<UILabel>().color = index % 2 == 0 ? new Color(0.65f, 0.65f, 0.65f) : Color.white;
			trans.Find("Lbl4").GetComponent<UILabel>().color = index % 2 == 0 ? new Color(0.65f, 0.65f, 0.65f) : Color.white;
			trans.Find("Lbl5").GetComponent<UILabel>().color = index % 2 == 0 ? new Color(0.65f, 0.65f, 0.65f) : Color.white;
			return trans;
		}

		private void OnClickItem(GameObject go) {
			// Clicking the selected row again returns early, so no duplicate detail request is
			// sent.
			if(currentClickTran != null && currentClickTran.gameObject == go) {
				return;
			}

			var listInfo = go.GetComponent<UIEventListener>().parameter as GuildInfo;

			currGuildId = listInfo == null ? 0 : listInfo.m_guildID;

			// The old marker is hidden by scaling it to zero before the new row's marker is scaled
			// back to one.
			if(currentClickTran != null)
				currentClickTran.Find("select").localScale = Vector3.zero;
			currentClickTran = go.transform;
			currentClickTran.Find("select").localScale = Vector3.one;

			U2GS_RequestGuildInfo_Request request = new U2GS_RequestGuildInfo_Request();
			request.m_guildID = listInfo.m_guildID;
			Networker.Instance.SendMessage(request);
		}

		void OnDragFinished() {
			Vector3 constraint = scrollView.panel.CalculateConstrainOffset(scrollView.bounds.min, scrollView.bounds.max);
			if(constraint.y < 0)//滚到了底部
			{
				// The page number is advanced before the request is sent. For example, with
				// current page 2 and max 3, page 3 is requested; at 3 the check fails and no
				// further request is made.
				if(Singleton<GuildManager>.Instance.listGuildInfoCurrPage < Singleton<GuildManager>.Instance.listGuildInfoMaxPage) {
					//当前页没有超过最大页码
					Singleton<GuildManager>.Instance.listGuildInfoCurrPage++;
					U2GS_GuildList serv = new U2GS_GuildList();
					serv.m_requestPageNumber = Singleton<GuildManager>.Instance.listGuildInfoCurrPage;
					Networker.Instance.SendMessage(serv);
				}
			}
		}
	} //class


}
