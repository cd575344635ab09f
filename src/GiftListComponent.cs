/*
 * Handles one gift list row. Awake subscribes InfoChangedEvent to the friend info change signal
 * and OnDestroy removes it, so the subscription lasts as long as the object. The give and gain
 * handlers read the friend id from the clicked object's UIEventListener parameter and cast it to
 * ulong. They pass it to FriendsManager.ActionPointChange with EFAPOT_Give or EFAPOT_Gain.
 */
using UnityEngine;
using Game;

/**
 * 礼物列表脚本
 */
public class GiftListComponent : MonoBehaviour
{
    // 格式内容
    private string m_formatLevel;

    void Awake()
    {
        Sig.Friend.slot_OnFriendInfoChanged += InfoChangedEvent;
    }

    private void OnDestroy()
    {
        Sig.Friend.slot_OnFriendInfoChanged -= InfoChangedEvent;
    }

    // 赠送友情
    private void OnAPGive(GameObject go)
    {
        UIEventListener li = go.GetComponent<UIEventListener>();
        if (li)
        {
            ulong param = (ulong)li.parameter;
            Singleton<FriendsManager>.Instance.ActionPointChange(param, FriendAPOT.EFAPOT_Give);
        }
    }

    // 领取友情
    private void OnAPGain(GameObject go)
    {
        UIEventListener li = go.GetComponent<UIEventListener>();
        if (li)
        {
            ulong param = (ulong)li.parameter;
            Singleton<FriendsManager>.Instance.ActionPointChange(param, FriendAPOT.EFAPOT_Gain);
        }
    }

    // 详情
    private void OnInfo(GameObject go)
    {
        UIEventListener li = go.GetComponent<UIEventListener>();
    }

    void InfoChangedEvent(ulong friendid)
    {
    }
}
