using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// The team chat strip of the team screen (its "bottom/chat" object): the newest team channel
/// line (ChatManager), refreshed each second.
/// </summary>
public class NewteamChatPanel : MonoBehaviour
{
    private UILabel m_line;
    private float m_next;

    void Start()
    {
        Transform t = transform.Find("Label");
        m_line = t == null ? null : t.GetComponent<UILabel>();
    }

    void Update()
    {
        if (m_line == null || Time.time < m_next)
            return;
        m_next = Time.time + 1f;
        List<ChatManager.LocalMsg> msgs = Singleton<ChatManager>.Instance.GetChatMsgsByChannel(ChatChannel.TEAM, 0, 1, 0);
        if (msgs == null || msgs.Count == 0 || msgs[msgs.Count - 1]._info == null)
            return;
        // The line's content is chat markup (<t=0>,,text</t>); the strip shows its words.
        m_line.text = Singleton<ChatManager>.Instance.GetDisplayContent(HTMLUtilities.ParseContent(msgs[msgs.Count - 1]._info.m_content ?? ""));
    }
}
