using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Res;

/// <summary>
/// The chat strip of the main screen (its "Chat" object). Besides the newest chat line it shows
/// the goods prompts: what the player just got (an item, experience, contribution), one after
/// another from a cache, each for PromptSeconds; GoodsPrompt adds to the cache and
/// GetPromptCacheNum lets busy senders (experience gains) hold back. A click on it opens the chat.
/// </summary>
public class SimpleChatPanel : MonoBehaviour
{
    /// <summary>Seconds a goods prompt stays.</summary>
    public const float PromptSeconds = 1.5f;
    /// <summary>Prompts kept at most; older ones are dropped.</summary>
    public const int MaxPromptCache = 30;

    private static readonly Queue<string> s_prompts = new Queue<string>();

    private UILabel m_prompt;
    private float m_promptUntil;

    /// <summary>Prompts waiting to be shown.</summary>
    public static int GetPromptCacheNum { get { return s_prompts.Count; } }

    /// <summary>A prompt for an item got.</summary>
    public static void GoodsPrompt(Cfgitem item, int count)
    {
        if (item == null || count <= 0)
            return;
        Add(string.Format("{0} x{1}", item.name, count));
    }

    /// <summary>A prompt for a wealth (currency) got, by its name.</summary>
    public static void GoodsPrompt(string name, int count)
    {
        if (count <= 0)
            return;
        Add(string.Format("{0} +{1}", name, count));
    }

    /// <summary>
    /// A prompt with an icon of its own (experience, contribution): name, count and the bonus
    /// percent when there is one.
    /// </summary>
    public static void GoodsPrompt(ResourceType iconType, string icon, string name, int quality, int count, int percent)
    {
        if (count <= 0)
            return;
        string text = string.IsNullOrEmpty(name) ? "+" + count : string.Format("{0} +{1}", name, count);
        if (percent > 0)
            text += string.Format(" (+{0}%)", percent);
        Add(text);
    }

    private static void Add(string text)
    {
        s_prompts.Enqueue(text);
        while (s_prompts.Count > MaxPromptCache)
            s_prompts.Dequeue();
    }

    void Start()
    {
        Transform t = transform.Find("GoodsPrompt");
        m_prompt = t == null ? null : t.GetComponent<UILabel>();
        UIEventListener.Get(gameObject).onClick = (GameObject go) => ChatPanel.Open();
    }

    void Update()
    {
        if (Time.time < m_promptUntil)
            return;
        if (s_prompts.Count == 0)
        {
            if (m_prompt != null && m_prompt.text.Length > 0)
                m_prompt.text = string.Empty;
            return;
        }
        string text = s_prompts.Dequeue();
        if (m_prompt != null)
            m_prompt.text = text;
        m_promptUntil = Time.time + PromptSeconds;
    }

    /// <summary>Drops the cached prompts when the main screen goes away.</summary>
    public void Destory()
    {
        s_prompts.Clear();
        m_promptUntil = 0f;
    }
}
