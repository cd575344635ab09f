/*
 * Fills one row of a friends list UI from either a formal friend record or a cross-server friend
 * record, and turns clicks on that row into friend requests or panel openings. A caller passes a
 * record and a list type to SetData, which stores them and calls the matching SetupUI2 overload to
 * fill labels, icons and buttons. The stored record is read again later by the head-picture and
 * closeness handlers, which check it to decide whether an event concerns this row. Each button's
 * UIEventListener carries the friend id, or the whole cross record, in its parameter, and the
 * click handlers read that value back. Awake subscribes to friend-info, head-picture and closeness
 * events, and OnDestroy removes those subscriptions.
 */
using System;
using Common;
using Friends;
using Game;
using Locale;
using Network;
using Network.Messages;
using UnityEngine;
public class NewFriendsListComponent : MonoBehaviour
{
	/// <summary>
	/// Set by the formal SetData overload; OnInfo, OnPicDownloadHandler and
	/// OnUpdateCurrentChatCloseness read it to act on this row's friend.
	/// </summary>
	private Network.Messages.Friend2InfoFormal m_data;
	/// <summary>
	/// Set by the cross SetData overload; when it is non-null, OnPicDownloadHandler takes its id in
	/// preference to m_data's.
	/// </summary>
	private Network.Messages.Friend2InfoCross m_dataCross;
	/// <summary>
	/// List type for this row, which decides which labels and buttons are shown; the background
	/// click closures read it at click time rather than capturing the value passed to SetupUI2.
	/// </summary>
	private TFriendType m_type;
	private ulong roleId;
	private void Awake()
	{
		// Each handler added here has a matching removal in OnDestroy, so a destroyed row stops
		// receiving these events.
		Sig.Friend.slot_OnFriendInfoChanged += new Game.SigDef.OnFriendInfoChanged(this.InfoChangedEvent);
		Singleton<RoleHeadPicManager>.Instance.onPicDownload += new RoleHeadPicManager.OnPicDownload(this.OnPicDownloadHandler);
		// The FriendsManager singleton is checked for null before subscribing, and again in
		// OnDestroy before unsubscribing.
		if (Singleton<FriendsManager>.Instance != null)
		{
			Singleton<FriendsManager>.Instance.onUpdateCurrentChatCloseness += new FriendsManager.UpdateCloseness(this.OnUpdateCurrentChatCloseness);
		}
	}
	private void OnDestroy()
	{
		Sig.Friend.slot_OnFriendInfoChanged -= new Game.SigDef.OnFriendInfoChanged(this.InfoChangedEvent);
		if (Singleton<FriendsManager>.Instance != null)
		{
			Singleton<FriendsManager>.Instance.onUpdateCurrentChatCloseness -= new FriendsManager.UpdateCloseness(this.OnUpdateCurrentChatCloseness);
		}
		if (Singleton<RoleHeadPicManager>.Instance != null)
		{
			Singleton<RoleHeadPicManager>.Instance.onPicDownload -= new RoleHeadPicManager.OnPicDownload(this.OnPicDownloadHandler);
		}
	}
	public void SetData(Network.Messages.Friend2InfoFormal info, TFriendType type, UIScrollView scrollView)
	{
		this.m_data = info;
		// Clearing the cross record makes OnPicDownloadHandler match head-picture events against
		// the formal id rather than a stale cross id.
		this.m_dataCross = null;
		this.m_type = type;
		// The row's GameObject is renamed to the friend id as text; for example, id 1024 gives the
		// name "1024".
		base.gameObject.name = info.m_base.m_simple.m_id.ToString();
		this.SetupUI2(this.m_data, type, scrollView);
	}
	public void SetData(Network.Messages.Friend2InfoCross info, TFriendType type, UIScrollView scrollView)
	{
		this.m_dataCross = info;
		this.m_type = type;
		base.gameObject.name = info.m_id.ToString();
		this.SetupUI2(this.m_dataCross, type, scrollView);
	}
	private void SetupUI2(Network.Messages.Friend2InfoFormal info, TFriendType type, UIScrollView scrollView)
	{
		if (info != null)
		{
			// Runs the picture check once now, so that if RoleHeadPicManager already returns a
			// texture for this id, HeadTexture replaces the sprite icon without waiting for a
			// download event.
			this.OnPicDownloadHandler(info.m_base.m_simple.m_id);
			UISprite headIcon = base.transform.FindChild("headIcon").GetComponent<UISprite>();
			if (headIcon != null)
			{
				PlayerCareer.SetHeadIcon(info.m_base.m_simple.m_race, info.m_base.m_simple.m_sex, info.m_base.m_simple.m_career, info.m_base.m_simple.m_head, headIcon);
				// A nonzero m_code tints the head white and zero tints it gray; the same test
				// picks the online text below.
				headIcon.color = ((info.m_base.m_code != 0uL) ? Color.white : Color.gray);
			}
			UILabel nameLabel = base.transform.FindChild("detail/name").GetComponent<UILabel>();
			UILabel selectNameLabel = base.transform.FindChild("select/name").GetComponent<UILabel>();
			if (nameLabel != null)
			{
				nameLabel.text = info.m_base.m_simple.m_name;
			}
			// The "select" child holds a second copy of the name, online and server labels, which
			// is shown when the row is clicked, so each value is mirrored there.
			selectNameLabel.text = nameLabel.text;
			UILabel levelLabel = base.transform.FindChild("lv").GetComponent<UILabel>();
			if (levelLabel != null)
			{
				levelLabel.text = info.m_base.m_simple.m_level.ToString();
			}
			UISprite careerSprite = base.transform.Find("detail/career").GetComponent<UISprite>();
			if (careerSprite != null)
			{
				careerSprite.spriteName = PlayerCareer.GetCareerIcon(info.m_base.m_simple.m_career, true);
			}
			GameObject serverLabelObject = base.transform.Find("detail/ServerLabel").gameObject;
			GameObject selectServerLabelObject = base.transform.Find("select/ServerLabel").gameObject;
			// Formal friends never show a server; only the cross overload turns these labels on.
			serverLabelObject.SetActive(false);
			selectServerLabelObject.SetActive(false);
			UISprite sexSprite = base.transform.Find("detail/sex").GetComponent<UISprite>();
			if (sexSprite)
			{
				sexSprite.spriteName = PlayerCareer.GetSexIcon(info.m_base.m_simple.m_sex);
			}
			UILabel onlineLabel = base.transform.Find("detail/onlineLabel").GetComponent<UILabel>();
			UILabel selectOnlineLabel = base.transform.Find("select/onlineLabel").GetComponent<UILabel>();
			// m_timeLastOnline is a count of seconds after GameTime.beginAt; for example, 3600
			// gives one hour past beginAt.
			DateTime lastOnLine = GameTime.beginAt.AddSeconds(info.m_base.m_timeLastOnline);
			// A nonzero m_code shows the localized online text; zero shows FriendsManager's tip
			// built from the last-online time.
			onlineLabel.text = ((info.m_base.m_code != 0uL) ? Locale.TextManager.GetText_S(Locale.TextDef.guild_lobby_online) : FriendsManager.GetLastOnlineTip(lastOnLine));
			// Blacklisted rows hide the online label and its select copy.
			onlineLabel.gameObject.SetActive(type != TFriendType.EFriendType_Black);
			selectOnlineLabel.text = onlineLabel.text;
			selectOnlineLabel.gameObject.SetActive(type != TFriendType.EFriendType_Black);
			UILabel charmLabel = base.transform.Find("detail/CharmLabel").GetComponent<UILabel>();
			if (type == TFriendType.EFriendType_Connection)
			{
				charmLabel.gameObject.SetActive(true);
				// Appending the closeness number to an empty string converts it to text; for
				// example, 25 gives "25".
				string closenessText = "";
				closenessText += info.m_closeness;
				charmLabel.text = closenessText;
			}
			else
			{
				charmLabel.gameObject.SetActive(false);
			}
			GameObject getPowerBtn = base.transform.Find("getPowerBtn").gameObject;
			if (getPowerBtn)
			{
				// The collect button is visible only when the friend has given AP (m_isBeGiveAP
				// true) and it has not yet been gained (m_isGainAP false).
				getPowerBtn.SetActive(!info.m_isGainAP && info.m_isBeGiveAP);
				UISprite getPowerSprite = getPowerBtn.GetComponent<UISprite>();
				BoxCollider getPowerCollider = getPowerBtn.GetComponent<BoxCollider>();
				if (info.m_isGainAP)
				{
					getPowerCollider.enabled = false;
				}
				else
				{
					getPowerSprite.spriteName = "Btn_Power_Out";
					getPowerCollider.enabled = true;
				}
				UIEventListener getPowerListener = UIEventListener.Get(getPowerBtn);
				getPowerListener.onClick = new UIEventListener.VoidDelegate(this.OnGetPower);
				// The id is stored boxed as a ulong, and OnGetPower unboxes it with a matching
				// cast.
				getPowerListener.parameter = info.m_base.m_simple.m_id;
			}
			GameObject powerBtn = base.transform.FindChild("powerBtn").gameObject;
			if (powerBtn != null)
			{
				// This button is hidden in every case, but its sprite, collider and click handler
				// are still set.
				powerBtn.SetActive(false);
				UISprite powerSprite = powerBtn.GetComponent<UISprite>();
				BoxCollider powerCollider = powerBtn.GetComponent<BoxCollider>();
				if (info.m_isGiveAP)
				{
					powerSprite.spriteName = "Btn_Power_In";
					powerCollider.enabled = false;
				}
				else
				{
					powerSprite.spriteName = "Btn_Power_In";
					powerCollider.enabled = true;
				}
				UIEventListener powerListener = UIEventListener.Get(powerBtn);
				powerListener.onClick = new UIEventListener.VoidDelegate(this.OnAPGive);
				powerListener.parameter = info.m_base.m_simple.m_id;
			}
			GameObject headBg = base.transform.FindChild("headBg").gameObject;
			if (headBg != null)
			{
				UIEventListener headBgListener = UIEventListener.Get(headBg);
				// Blacklisted rows get no info-panel click on the head background.
				if (type != TFriendType.EFriendType_Black)
				{
					headBgListener.onClick = new UIEventListener.VoidDelegate(this.OnInfo);
					headBgListener.parameter = info.m_base.m_simple.m_id;
				}
			}
			GameObject addBtn = base.transform.Find("addBtn").gameObject;
			if (addBtn)
			{
				UIEventListener addListener = UIEventListener.Get(addBtn);
				addListener.onClick = new UIEventListener.VoidDelegate(this.OnAdd);
				addListener.parameter = info.m_base.m_simple.m_id;
			}
			// The add button is shown only in the temporary list, and the delete button only in
			// the blacklist, where its handler removes the entry from the blacklist.
			addBtn.SetActive(type == TFriendType.EFriendType_Temp);
			GameObject deleteBtn = base.transform.Find("deleteBtn").gameObject;
			if (deleteBtn)
			{
				UIEventListener deleteListener = UIEventListener.Get(deleteBtn);
				deleteListener.onClick = new UIEventListener.VoidDelegate(this.OnDelete);
				deleteListener.parameter = info.m_base.m_simple.m_id;
			}
			deleteBtn.SetActive(type == TFriendType.EFriendType_Black);
			GameObject background = base.transform.Find("Background").gameObject;
			// Linking the row's drag component to the list's scroll view lets a drag that starts
			// on the row scroll the list.
			background.GetComponent<UIDragScrollView>().scrollView = scrollView;
			UIEventListener backgroundListener = UIEventListener.Get(background);
			// The closure captures this info object, so a later click passes the record given at
			// setup time even if SetData is called again with a new record.
			backgroundListener.onClick = new UIEventListener.VoidDelegate(delegate(GameObject o)
			{
				GameObject selectObject = base.transform.Find("select").gameObject;
				selectObject.SetActive(true);
				NewFriendsPanel newFriendsPanel = UIManager.Instance.FindUISceneByType<NewFriendsPanel>(false);
				if (newFriendsPanel && this.m_type != TFriendType.EFriendType_Black)
				{
					// Non-blacklist rows open the chat view for this friend and then request charm
					// data; blacklist rows only fill the current friend info.
					newFriendsPanel.InitCurrentChatFriendInfo(info, selectObject, this.m_type);
					newFriendsPanel.chat.ReqestFriendForCharm();
				}
				else
				{
					if (this.m_type == TFriendType.EFriendType_Black)
					{
						newFriendsPanel.InitCurrentChatFriendInfo(info, selectObject, this.m_type);
					}
				}
			});
		}
	}
	private void SetupUI2(Network.Messages.Friend2InfoCross info, TFriendType type, UIScrollView scrollView)
	{
		if (info != null)
		{
			this.OnPicDownloadHandler(info.m_id);
			UISprite headIcon = base.transform.FindChild("headIcon").GetComponent<UISprite>();
			if (headIcon != null)
			{
				PlayerCareer.SetHeadIcon(info.m_race, info.m_sex, info.m_career, info.m_head, headIcon);
				// For cross friends, m_whereis plays the role of m_code: nonzero means white and
				// online, zero means gray and last-online text.
				headIcon.color = ((info.m_whereis != 0) ? Color.white : Color.gray);
			}
			UILabel nameLabel = base.transform.FindChild("detail/name").GetComponent<UILabel>();
			UILabel selectNameLabel = base.transform.FindChild("select/name").GetComponent<UILabel>();
			if (nameLabel != null)
			{
				nameLabel.text = info.m_name;
			}
			selectNameLabel.text = nameLabel.text;
			UILabel levelLabel = base.transform.FindChild("lv").GetComponent<UILabel>();
			if (levelLabel != null)
			{
				levelLabel.text = info.m_level.ToString();
			}
			UISprite careerSprite = base.transform.Find("detail/career").GetComponent<UISprite>();
			if (careerSprite != null)
			{
				careerSprite.spriteName = PlayerCareer.GetCareerIcon(info.m_career, true);
			}
			UISprite sexSprite = base.transform.Find("detail/sex").GetComponent<UISprite>();
			if (sexSprite)
			{
				sexSprite.spriteName = PlayerCareer.GetSexIcon(info.m_sex);
			}
			UILabel serverLabel = base.transform.Find("detail/ServerLabel").GetComponent<UILabel>();
			UILabel selectServerLabel = base.transform.Find("select/ServerLabel").GetComponent<UILabel>();
			// Cross rows always show the server labels, filled from m_server.
			serverLabel.gameObject.SetActive(true);
			selectServerLabel.gameObject.SetActive(true);
			if (serverLabel)
			{
				serverLabel.text = info.m_server;
			}
			selectServerLabel.text = serverLabel.text;
			UILabel onlineLabel = base.transform.Find("detail/onlineLabel").GetComponent<UILabel>();
			UILabel selectOnlineLabel = base.transform.Find("select/onlineLabel").GetComponent<UILabel>();
			DateTime lastOnLine = GameTime.beginAt.AddSeconds((double)info.m_timeLastOnline);
			onlineLabel.text = ((info.m_whereis != 0) ? Locale.TextManager.GetText_S(Locale.TextDef.guild_lobby_online) : FriendsManager.GetLastOnlineTip(lastOnLine));
			onlineLabel.gameObject.SetActive(type != TFriendType.EFriendType_Black);
			selectOnlineLabel.text = onlineLabel.text;
			selectOnlineLabel.gameObject.SetActive(type != TFriendType.EFriendType_Black);
			UILabel charmLabel = base.transform.Find("detail/CharmLabel").GetComponent<UILabel>();
			// Cross rows never show the closeness label or either power button.
			charmLabel.gameObject.SetActive(false);
			GameObject getPowerBtn = base.transform.Find("getPowerBtn").gameObject;
			getPowerBtn.SetActive(false);
			GameObject powerBtn = base.transform.FindChild("powerBtn").gameObject;
			powerBtn.SetActive(false);
			GameObject headBg = base.transform.FindChild("headBg").gameObject;
			if (headBg != null)
			{
				UIEventListener headBgListener = UIEventListener.Get(headBg);
				if (type != TFriendType.EFriendType_Black)
				{
					headBgListener.onClick = new UIEventListener.VoidDelegate(this.OnCrossInfo);
					headBgListener.parameter = info.m_id;
				}
			}
			GameObject addBtn = base.transform.Find("addBtn").gameObject;
			addBtn.SetActive(false);
			GameObject deleteBtn = base.transform.Find("deleteBtn").gameObject;
			if (deleteBtn)
			{
				UIEventListener deleteListener = UIEventListener.Get(deleteBtn);
				deleteListener.onClick = new UIEventListener.VoidDelegate(this.OnDeleteCross);
				// The whole cross record is stored rather than the id, because OnDeleteCross needs
				// both the id and the name.
				deleteListener.parameter = info;
			}
			// In cross rows the delete button is shown whatever the list type, and it leads to a
			// confirmation dialog.
			deleteBtn.SetActive(true);
			GameObject background = base.transform.Find("Background").gameObject;
			background.GetComponent<UIDragScrollView>().scrollView = scrollView;
			UIEventListener backgroundListener = UIEventListener.Get(background);
			backgroundListener.onClick = new UIEventListener.VoidDelegate(delegate(GameObject o)
			{
				// Clicking a blacklisted cross row does nothing, so the select highlight is not
				// shown for it.
				if (this.m_type == TFriendType.EFriendType_Black)
				{
					return;
				}
				GameObject selectObject = base.transform.Find("select").gameObject;
				selectObject.SetActive(true);
				NewFriendsPanel newFriendsPanel = UIManager.Instance.FindUISceneByType<NewFriendsPanel>(false);
				if (newFriendsPanel)
				{
					newFriendsPanel.InitCurrentChatFriendInfo(info, selectObject, this.m_type);
				}
			});
		}
	}
	/// <summary>
	/// Sends a friend operation for the id stored on the clicked button, passing 1 as the operation
	/// argument; OnGetPower does the same but passes 2.
	/// </summary>
	private void OnAPGive(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener)
		{
			// This unboxing cast succeeds only if the parameter holds a boxed ulong, which is what
			// the setup code stores.
			ulong id = (ulong)listener.parameter;
			Singleton<FriendsManager>.Instance.RequestFriendOpration(id, 1, null, null);
		}
	}
	private void OnGetPower(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener)
		{
			ulong id = (ulong)listener.parameter;
			Singleton<FriendsManager>.Instance.RequestFriendOpration(id, 2, null, null);
		}
	}
	private void OnChat(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener)
		{
			ulong id = (ulong)listener.parameter;
			FriendsPanel friendsPanel = UIManager.Instance.FindUISceneByType<FriendsPanel>(false);
			if (friendsPanel)
			{
				UIManager.Instance.CloseScene(friendsPanel, true);
			}
		}
	}
	/// <summary>
	/// Opens the info panel with the stored m_data and m_type; the id read from the listener does
	/// not affect which record is shown.
	/// </summary>
	private void OnInfo(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener)
		{
			ulong id = (ulong)listener.parameter;
			NewFriendInfoPanel.Open(this.m_data, this.m_type, true);
		}
	}
	private void OnCrossInfo(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener)
		{
			ulong id = (ulong)listener.parameter;
			NewFriendInfoPanel.Open(this.m_dataCross, this.m_type, true);
		}
	}
	private void OnAdd(GameObject obj)
	{
		UIEventListener listener = obj.GetComponent<UIEventListener>();
		if (listener)
		{
			ulong id = (ulong)listener.parameter;
			Singleton<FriendsManager>.Instance.RequestAddFriend(id);
		}
	}
	private void OnDelete(GameObject obj)
	{
		UIEventListener listener = obj.GetComponent<UIEventListener>();
		if (listener)
		{
			ulong id = (ulong)listener.parameter;
			Singleton<FriendsManager>.Instance.RequestRemoveBlack(id);
		}
	}
	/// <summary>
	/// Deleting a cross friend only happens after confirmation: the request is sent from the
	/// confirm button's delegate, not from this handler directly.
	/// </summary>
	private void OnDeleteCross(GameObject obj)
	{
		Network.Messages.Friend2InfoCross info = new Network.Messages.Friend2InfoCross();
		UIEventListener listener = obj.GetComponent<UIEventListener>();
		if (listener)
		{
			info = (listener.parameter as Network.Messages.Friend2InfoCross);
		}
		ButtonInformation confirmButton = new ButtonInformation();
		ButtonInformation cancelButton = new ButtonInformation();
		confirmButton.buttonName = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.C_4);
		cancelButton.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
		// The delegate captures info, so the id is read when the confirm button is pressed.
		confirmButton.buttonDelegate = delegate(GameObject o)
		{
			Singleton<FriendsManager>.Instance.RequestDeleteCrossFriend(info.m_id);
		};
		// The localized friend_16 text is formatted with the friend's name to build the
		// confirmation message.
		string message = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.friend_16), info.m_name);
		Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, message, confirmButton, cancelButton, 0, MsgPriority.Low, true, true);
	}
	private void InfoChangedEvent(ulong friendid)
	{
	}
	/// <summary>
	/// Called by RoleHeadPicManager for each downloaded picture and once from setup; it acts only
	/// when the id matches this row's friend.
	/// </summary>
	private void OnPicDownloadHandler(ulong id)
	{
		ulong currentId = 0uL;
		if (this.m_data != null)
		{
			currentId = this.m_data.m_base.m_simple.m_id;
		}
		if (this.m_dataCross != null)
		{
			currentId = this.m_dataCross.m_id;
		}
		// A current id of 0 means neither record is set, so no id, including 0, changes the row.
		if (currentId != 0uL && currentId == id)
		{
			Texture2D roleHeadPic = Singleton<RoleHeadPicManager>.Instance.GetRoleHeadPic(id, true, true);
			// When a texture exists, the sprite icon is hidden and HeadTexture shows it; otherwise
			// the sprite icon is shown instead.
			if (roleHeadPic != null)
			{
				base.transform.FindChild("headIcon").gameObject.SetActive(false);
				base.transform.FindChild("HeadTexture").gameObject.SetActive(true);
				base.transform.FindChild("HeadTexture").GetComponent<UITexture>().mainTexture = roleHeadPic;
			}
			else
			{
				base.transform.FindChild("headIcon").gameObject.SetActive(true);
				base.transform.FindChild("HeadTexture").gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Refreshes the closeness label when FriendsManager reports new closeness, using the same rule
	/// as setup: shown with the number only in the connection list.
	/// </summary>
	private void OnUpdateCurrentChatCloseness(Network.Messages.Friend2InfoFormal info)
	{
		// Rows that show only a cross friend have no m_data and ignore these updates.
		if (info == null || this.m_data == null)
		{
			return;
		}
		// Updates are matched to this row by id, so an update for another friend leaves this row
		// unchanged.
		if (this.m_data.m_base.m_simple.m_id == info.m_base.m_simple.m_id)
		{
			UILabel charmLabel = base.transform.Find("detail/CharmLabel").GetComponent<UILabel>();
			if (this.m_type == TFriendType.EFriendType_Connection)
			{
				charmLabel.gameObject.SetActive(true);
				string closenessText = "";
				closenessText += info.m_closeness;
				charmLabel.text = closenessText;
			}
			else
			{
				charmLabel.gameObject.SetActive(false);
			}
		}
	}
}
