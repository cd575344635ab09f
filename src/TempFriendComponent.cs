/*
 * Subscribes InfoChangedEvent to the friend info signal in Awake and unsubscribes in OnDestroy.
 * OnRequest reads a friend id from the clicked object's UIEventListener and asks FriendsManager to
 * add it.
 */
using UnityEngine;

public class TempFriendComponent : MonoBehaviour
{
	private string m_formatLevel;

    void Awake()
    {
        Game.Sig.Friend.slot_OnFriendInfoChanged += InfoChangedEvent;
    }

    void OnDestroy()
    {
        Game.Sig.Friend.slot_OnFriendInfoChanged -= InfoChangedEvent;
    }

	void OnChat(GameObject go)
    {
		go.GetComponent<UIEventListener>();
    }

    void OnInfo(GameObject go)
    {
		go.GetComponent<UIEventListener>();
    }

    void OnRequest(GameObject go)
    {
		UIEventListener listener = go.GetComponent<UIEventListener>();
		
		if( listener )
		{
			// The parameter must hold a boxed ulong; the cast fails for any other type.
			ulong friendId = (ulong)listener.parameter;
			FriendsManager.Instance.RequestBeAdd( friendId );
		}
    }

    void InfoChangedEvent(ulong friendid)
    {
    }

}
