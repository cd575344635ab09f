/*
 * A popup scene that shows one player's info and a set of action buttons. Init finds each child
 * under rootTransform by its path, saves the level, force and guild label texts, wires click
 * handlers, and shows or hides buttons according to m_type. Every button handler closes this popup
 * through OnClose. The check-info, chat and mail handlers also close the FriendsPanel if one is
 * open. The static Close lets other code dismiss the open instance without holding a reference to
 * it.
 */
using UnityEngine;

internal class FriendInfoPanel : UIScene {
	/// <summary>
	/// Relation kind that Init reads to pick which buttons are visible, so a change only takes
	/// effect the next time Init runs.
	/// </summary>
	private TFriendType m_type;

	private bool m_isLocalPlayer;

	/// <summary>
	/// Text the level label holds when Init first sees it. It is captured only while this field is
	/// still null, so later Init calls keep the first value.
	/// </summary>
	private string m_formatLevel;

	private string m_formatForce;

	private string m_formatGuild;

	/// <summary>
	/// Looks up the open instance through the UI manager and closes it; does nothing when no such
	/// panel is open.
	/// </summary>
	public static void Close()
	{
		FriendInfoPanel friendInfoPanel = Common.UIManager.Instance.FindUISceneByType<FriendInfoPanel>(false);
		if (friendInfoPanel != null)
		{
			friendInfoPanel.OnClose();
		}
	}

	/// <summary>
	/// Single close path: the click overload and every action handler below route through here to
	/// have the UI manager close this scene.
	/// </summary>
	private void OnClose()
	{
		Common.UIManager.Instance.CloseScene(this, true);
	}

	private void Init()
	{
		GameObject button = ((Component)((Component)base.rootTransform).FindChild("Anchor/Title/Close")).gameObject;
		if (button != null)
		{
			UIEventListener closeListener = UIEventListener.Get(button);
			closeListener.onClick = new UIEventListener.VoidDelegate(OnClose);
		}
		UISprite iconSprite = ((Component)((Component)base.rootTransform).FindChild("Anchor/Info/playerhead/Icon")).GetComponent<UISprite>();
		UILabel nameLabel = ((Component)((Component)base.rootTransform).FindChild("Anchor/Info/Name")).GetComponent<UILabel>();
		UILabel levelLabel = ((Component)((Component)base.rootTransform).FindChild("Anchor/Info/Level")).GetComponent<UILabel>();
		// The null check on the field keeps the first captured label text, even if the label has
		// changed by a later Init call.
		if (levelLabel != null && m_formatLevel == null)
		{
			m_formatLevel = levelLabel.text;
		}
		UILabel forceLabel = ((Component)((Component)base.rootTransform).FindChild("Anchor/Info/Force")).GetComponent<UILabel>();
		if (forceLabel != null && m_formatForce == null)
		{
			m_formatForce = forceLabel.text;
		}
		UILabel guildLabel = ((Component)((Component)base.rootTransform).FindChild("Anchor/Info/Guild")).GetComponent<UILabel>();
		if (guildLabel != null && m_formatGuild == null)
		{
			m_formatGuild = guildLabel.text;
		}
		button = ((Component)((Component)base.rootTransform).FindChild("Anchor/Button/CheckInfo")).gameObject;
		if (button != null)
		{
			UIEventListener checkInfoListener = UIEventListener.Get(button);
			checkInfoListener.onClick = new UIEventListener.VoidDelegate(OnCheckInfo);
		}
		button = ((Component)((Component)base.rootTransform).FindChild("Anchor/Button/Team")).gameObject;
		if (button != null)
		{
			// Team, Chat, Mail, Go and Black share this rule: they are hidden only for blacklisted
			// entries.
			button.SetActive(m_type != TFriendType.EFriendType_Black);
			UIEventListener teamListener = UIEventListener.Get(button);
			teamListener.onClick = new UIEventListener.VoidDelegate(OnTeam);
			PelnoTra.Scene activeScene = WorldState.activeScene;
			// Each link in this chain is checked before use, so nothing is read when there is no
			// active scene, local player, props or menu config entry.
			if (activeScene != null)
			{
				PelnoTra.LocalPlayer localPlayer = activeScene.GetLocalPlayer();
				if (localPlayer != null && localPlayer.props != null)
				{
					Database.CfgmainMenu menuConfig = Database.CfgmainMenu.Get(10);
					if (menuConfig != null)
					{
						localPlayer.props.GetBaseProp<int>(RolebaseAttribute.Level);
					}
				}
			}
		}
		button = ((Component)((Component)base.rootTransform).FindChild("Anchor/Button/DelBlack")).gameObject;
		if (button != null)
		{
			// Uses the opposite test to Team and the others. For m_type Black only DelBlack shows
			// among these toggled buttons. For Nearby it is Team, Chat, Mail, Go, Add and Black,
			// with Del hidden.
			button.SetActive(m_type == TFriendType.EFriendType_Black);
			UIEventListener delBlackListener = UIEventListener.Get(button);
			delBlackListener.onClick = new UIEventListener.VoidDelegate(OnDelBlack);
		}
		button = ((Component)((Component)base.rootTransform).FindChild("Anchor/Button/Chat")).gameObject;
		if (button != null)
		{
			button.SetActive(m_type != TFriendType.EFriendType_Black);
			UIEventListener chatListener = UIEventListener.Get(button);
			chatListener.onClick = new UIEventListener.VoidDelegate(OnChat);
		}
		button = ((Component)((Component)base.rootTransform).FindChild("Anchor/Button/Mail")).gameObject;
		if (button != null)
		{
			button.SetActive(m_type != TFriendType.EFriendType_Black);
			UIEventListener mailListener = UIEventListener.Get(button);
			mailListener.onClick = new UIEventListener.VoidDelegate(OnMail);
		}
		button = ((Component)((Component)base.rootTransform).FindChild("Anchor/Button/Go")).gameObject;
		if (button != null)
		{
			button.SetActive(m_type != TFriendType.EFriendType_Black);
			UIEventListener goListener = UIEventListener.Get(button);
			goListener.onClick = new UIEventListener.VoidDelegate(OnGo);
		}
		button = ((Component)((Component)base.rootTransform).FindChild("Anchor/Button/Add")).gameObject;
		if (button != null)
		{
			button.SetActive(m_type == TFriendType.EFriendType_Nearby);
			UIEventListener addListener = UIEventListener.Get(button);
			addListener.onClick = new UIEventListener.VoidDelegate(OnAdd);
		}
		button = ((Component)((Component)base.rootTransform).FindChild("Anchor/Button/Del")).gameObject;
		if (button != null)
		{
			// Delete is offered for both Friend and Temp entries, but not for Nearby or Black.
			button.SetActive(m_type == TFriendType.EFriendType_Friend || m_type == TFriendType.EFriendType_Temp);
			UIEventListener delListener = UIEventListener.Get(button);
			delListener.onClick = new UIEventListener.VoidDelegate(OnDel);
		}
		button = ((Component)((Component)base.rootTransform).FindChild("Anchor/Button/Black")).gameObject;
		if (button != null)
		{
			button.SetActive(m_type != TFriendType.EFriendType_Black);
			UIEventListener blackListener = UIEventListener.Get(button);
			blackListener.onClick = new UIEventListener.VoidDelegate(OnBlack);
		}
	}

	/// <summary>
	/// Matches the VoidDelegate signature so the close button can call the parameterless OnClose.
	/// </summary>
	private void OnClose(GameObject go)
	{
		OnClose();
	}

	/// <summary>
	/// Closes this popup first, then the friends list if one is found. The bool cast uses Unity's
	/// object test, so a destroyed panel counts as absent.
	/// </summary>
	private void OnCheckInfo(GameObject go)
	{
		OnClose();
		FriendsPanel friendsPanel = Common.UIManager.Instance.FindUISceneByType<FriendsPanel>(false);
		if ((bool)friendsPanel)
		{
			Common.UIManager.Instance.CloseScene(friendsPanel, true);
		}
	}

	private void OnTeam(GameObject go)
	{
		OnClose();
	}

	private void OnBeTeam(GameObject go)
	{
		OnClose();
	}

	private void OnDelBlack(GameObject go)
	{
		OnClose();
	}

	/// <summary>
	/// Follows the same order as OnCheckInfo, closing this popup and then any open FriendsPanel.
	/// </summary>
	private void OnChat(GameObject go)
	{
		OnClose();
		FriendsPanel friendsPanel = Common.UIManager.Instance.FindUISceneByType<FriendsPanel>(false);
		if ((bool)friendsPanel)
		{
			Common.UIManager.Instance.CloseScene(friendsPanel, true);
		}
	}

	private void OnMail(GameObject go)
	{
		OnClose();
		FriendsPanel friendsPanel = Common.UIManager.Instance.FindUISceneByType<FriendsPanel>(false);
		if ((bool)friendsPanel)
		{
			Common.UIManager.Instance.CloseScene(friendsPanel, true);
		}
	}

	private void OnGo(GameObject go)
	{
		OnClose();
	}

	private void OnAdd(GameObject go)
	{
		OnClose();
	}

	private void OnDel(GameObject go)
	{
		OnClose();
	}

	private void OnBlack(GameObject go)
	{
		OnClose();
	}
}
