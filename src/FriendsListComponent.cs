/*
 * Handles clicks on friend list rows. Each handler reads the friend id that is stored as the
 * parameter of the clicked object's UIEventListener. The component stays subscribed to friend info
 * change signals for as long as it exists.
 */
using UnityEngine;

public class FriendsListComponent : MonoBehaviour
{
	private string m_formatLevel;

	private void Awake()
	{
		// The handler is added in Awake and removed in OnDestroy, so the signal keeps no handler
		// for a destroyed component.
		Game.Sig.Friend.slot_OnFriendInfoChanged += InfoChangedEvent;
	}

	private void OnDestroy()
	{
		Game.Sig.Friend.slot_OnFriendInfoChanged -= InfoChangedEvent;
	}

	private void OnAPGive(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if ((bool)listener)
		{
			// The parameter must hold a boxed ulong, because unboxing to ulong throws for any
			// other type.
			ulong friendId = (ulong)listener.parameter;
			Singleton<FriendsManager>.Instance.ActionPointChange(friendId, FriendAPOT.EFAPOT_Give);
		}
	}

	private void OnChat(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if ((bool)listener)
		{
			ulong id = (ulong)listener.parameter;
			FriendsPanel friendsPanel = Common.UIManager.Instance.FindUISceneByType<FriendsPanel>(false);
			if ((bool)friendsPanel)
			{
				Common.UIManager.Instance.CloseScene((UIScene)friendsPanel, true);
			}
		}
	}

	private void OnInfo(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if ((bool)listener)
		{
			ulong friendid = (ulong)listener.parameter;
		}
	}

	private void InfoChangedEvent(ulong friendid)
	{
	}
}
