/*
 * Shows queued chat messages one at a time in a scrolling banner, using two HTML content slots
 * that take turns. Open finds or creates the single panel and queues a TMsgInfo, which retains the
 * message nodes. OnUpdate waits until nothing is shown or the current message has been visible
 * longer than m_maxDispTime, draws the next queued message into the spare slot, and scrolls the
 * list up. OnMoveFinish then makes that slot current, clears the old one and plays the effect.
 * When the queue is empty at that point, no slot becomes current and Reset hides the panel;
 * m_processing keeps OnUpdate idle while a scroll runs.
 */
using Common;
using Database;
using Guild;
using Locale;
using Proto;
using System;
using System.Collections.Generic;
using UnityEngine;
using UI;
using Lib.Core;
using MessageBox;
using Achievement;
// (using Task; removed: a namespace Task would hide the type TaskSys.Task; nothing from it is used)
using Sdk;

class ChatMessagePanel : UIScene
{
    /// <summary>
    /// Two slots let one hold the outgoing message while the next one is drawn below it.
    /// </summary>
    const int KHtmlCount = 2;
    const string KEffectPrefab = "VFX/ui/g_19";
    CNGUIHTML[] m_html = null;
    /// <summary>
    /// Seconds a message stays before it is replaced; OnUIResLoaded overwrites this default from
    /// the global setting "horn_seetime".
    /// </summary>
    float m_maxDispTime = 5f;

    /// <summary>
    /// A queued message waiting for a slot; it retains every node when built and releases them once
    /// drawn or when the panel is destroyed, so each ChatNode reference count stays paired.
    /// </summary>
    class TMsgInfo
    {
        public List<ChatNode> m_content;
        public SByte m_channel;
        public ulong m_playerID = 0;
        public ulong m_playerCode = 0;
        public string m_textColor;

        public TMsgInfo(List<ChatNode> content, SByte channel, UInt64 playerID, UInt64 playerCode, string textColor)
        {
            m_content = content;
            m_channel = channel;
            m_playerCode = playerCode;
            m_playerID = playerID;
            m_textColor = textColor;
            Retain();
        }

        void Retain()
        {
            if (m_content != null)
            {
                for (int i = 0; i < m_content.Count; i++)
                {
                    m_content[i].Retain();
                }
            }
        }

        public void Release()
        {
            if (m_content != null)
            {
                for (int i = 0; i < m_content.Count; i++)
                {
                    m_content[i].Release();
                }
            }
        }
    }

    /// <summary>
    /// First-in, first-out queue; OnUpdate always takes index 0.
    /// </summary>
    List<TMsgInfo> m_htmlCache = new List<TMsgInfo>();

    /// <summary>
    /// Reuses a panel that is already found, otherwise opens the scene; reactivating is needed
    /// because Reset deactivates the root when the queue runs out. The message is only queued here
    /// and appears on a later OnUpdate.
    /// </summary>
    public static ChatMessagePanel Open(
        List<ChatNode> content,
        SByte channel,
        UInt64 playerID,
        UInt64 playerCode,
        string textColor)
    {
        var panel = UIManager.Instance.FindUISceneByType<ChatMessagePanel>(false);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<ChatMessagePanel>("UI/Panel/ChatSystem/ChatMessagePanel", false);
        }
        else
        {
            panel.rootGameObject.SetActive(true);
        }
        panel.OnOpen(content, channel, playerID, playerCode, textColor);
        return panel;
    }

    protected override void OnUIResLoaded()
    {
        m_maxDispTime = Cfgglobalsetup.GetFloat("horn_seetime");
        m_html = new CNGUIHTML[KHtmlCount];
        m_html[0] = rootTransform.FindChild("Anchor/Offset/List/Msg/Content1").GetComponent<CNGUIHTML>();
        m_html[1] = rootTransform.FindChild("Anchor/Offset/List/Msg/Content2").GetComponent<CNGUIHTML>();
        // Only the vertical gap between the two slots is kept; e.g. Content1 at y 0 and Content2
        // at y -40 give m_off (0, 40, 0), the distance one scroll step moves.
        m_off = m_html[0].transform.localPosition - m_html[1].transform.localPosition;
        m_off.x = 0;
        m_off.z = 0;
        m_msgTransform = rootTransform.FindChild("Anchor/Offset/List/Msg");

        // Each slot wraps at 98% of the enclosing UIPanel width, e.g. 500 gives 490.
        int width = (int)(NGUITools.FindInParents<UIPanel>(m_msgTransform).width * 0.98f);
        for (int i = 0; i < m_html.Length; i++)
        {
            m_html[i].maxLineWidth = width;
        }

        // The panel starts hidden with no slot current.
        Reset();
    }

    protected override void OnPreDestroy()
    {
        // Releases the nodes of messages that were never displayed, so their queued retains are
        // not left outstanding.
        for (int i = 0; i < m_htmlCache.Count; i++)
        {
            m_htmlCache[i].Release();
        }
        m_htmlCache.Clear();
        base.OnPreDestroy();
    }

    void OnOpen(
    List<ChatNode> content,
    SByte channel,
    UInt64 playerID,
    UInt64 playerCode,
    string textColor)
    {
        m_htmlCache.Add(new TMsgInfo(content, channel, playerID, playerCode, textColor));
    }

    int m_curDispIndex = KHtmlCount;//KHtmlCount 表示没有显示
    int m_preparedDispIndex = KHtmlCount;//KHtmlCount 表示没有显示
    /// <summary>
    /// Children are detached before Destroy because Unity destroys objects only at the end of the
    /// frame; without detaching, childCount would not drop and the while loop would not end.
    /// </summary>
    void Reset()
    {
        m_curDispTime = 0;
        m_curDispIndex = KHtmlCount;
        m_preparedDispIndex = KHtmlCount;
        m_processing = false;
        Transform child = null;
        for (int i = 0; i < m_html.Length; i++)
        {
            while (m_html[i].transform.childCount > 0)
            {
                child = m_html[i].transform.GetChild(0);
                child.parent = null;
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
        rootGameObject.SetActive(false);
    }

    /// <summary>
    /// Returns null when no slot is current, which includes the -1 that OnMoveFinish leaves in the
    /// prepared index.
    /// </summary>
    CNGUIHTML Current()
    {
        if (m_curDispIndex < 0 || m_curDispIndex >= KHtmlCount)
        {
            return null;
        }
        else
        {
            return m_html[m_curDispIndex];
        }
    }

    /// <summary>
    /// Picks the slot after the current one, so 0 gives 1 and 1 wraps to 0; with none current it
    /// uses slot 0. The index is recorded so that OnMoveFinish can promote it.
    /// </summary>
    CNGUIHTML Prepare()
    {
        int index = 0;
        if (m_curDispIndex < 0 || m_curDispIndex >= KHtmlCount)
        {
            index = 0;
        }
        else
        {
            index = (m_curDispIndex + 1) % KHtmlCount;
        }
        m_preparedDispIndex = index;
        return m_html[index];
    }

    public override void OnUpdate()
    {
        // A scroll is running, and OnMoveFinish clears this flag.
        if (m_processing == true)
        {
            return;
        }
        m_curDispTime += Time.deltaTime;
        // Acts when nothing is shown or the current message has expired, e.g. with m_maxDispTime
        // 5, on the first frame where m_curDispTime passes 5.
        if (m_curDispIndex < 0 || m_curDispIndex >= KHtmlCount || m_curDispTime > m_maxDispTime)
        {
            //是否有新消息
            if (m_htmlCache.Count > 0)
            {
                TMsgInfo msg = m_htmlCache[0];
                m_htmlCache.RemoveAt(0);
                CNGUIHTML html = Prepare();
                if (html)
                {
                    HTMLUtilities.Draw(html.transform,
                          msg.m_content,
                          1000,
                          0,
                          OnClickContent,
                          false,
                          false,
                          msg.m_textColor);
                    // The new slot is placed one step below, at -m_off.y, so scrolling the
                    // container by m_off.y brings it to the top.
                    html.transform.localPosition = new Vector3(
                        html.transform.localPosition.x,
                        -m_off.y,
                        html.transform.localPosition.z);
                    // Records the y of the first drawn child, so that the scroll target and the
                    // final container position account for where the content starts.
                    m_offEx = 0;
                    if (html.transform.childCount > 0)
                    {
                        m_offEx = html.transform.GetChild(0).localPosition.y;
                    }
                }
                // Drops the retain taken by TMsgInfo now that the content has been drawn.
                msg.Release();
                rootGameObject.SetActive(true);
            }

            // With a message showing, the container scrolls. If no new message was prepared,
            // m_preparedDispIndex still holds the -1 from the last OnMoveFinish, so the scroll
            // ends with no current slot and the panel closes.
            if (m_curDispIndex >= 0 && m_curDispIndex < KHtmlCount)
            {
                m_processing = true;
                Vector3 to = new Vector3();
                to.x = m_off.x;
                to.y = m_off.y + m_offEx;
                to.z = m_off.z;
                TweenPosition tween = TweenPosition.Begin(m_msgTransform.gameObject, 0.5f, to);
                // Clearing stops OnMoveFinish callbacks from stacking up when the tweener on this
                // object is reused.
                tween.onFinished.Clear();
                tween.onFinished.Add(new EventDelegate(OnMoveFinish));
            }
            else
            {
                // Nothing is showing, so the prepared slot becomes current at once without
                // scrolling.
                OnMoveFinish();
            }
        }
    }

    /// <summary>
    /// Promotes the prepared slot and snaps the container back to (0, -m_offEx, 0) and the new slot
    /// to y 0. It then sets the prepared index to -1, so a later call without Prepare leaves no
    /// slot current, and it empties the old slot.
    /// </summary>
    void OnMoveFinish()
    {
        CNGUIHTML preCur = Current();
        m_curDispIndex = m_preparedDispIndex;
        m_curDispTime = 0;
        m_processing = false;
        m_preparedDispIndex = -1;
        m_msgTransform.localPosition = new Vector3(0, -m_offEx, 0);
        CNGUIHTML cur = Current();
        if (cur != null)
        {
            cur.transform.localPosition = new Vector3(
                cur.transform.localPosition.x,
                0,
                cur.transform.localPosition.z);
            PlayEffect();
        }
        if (preCur)
        {
            Transform child = null;
            while (preCur.transform.childCount > 0)
            {
                child = preCur.transform.GetChild(0);
                child.parent = null;
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
        if (cur == null)
        {
            OnClosing();
        }
    }

    void OnClosing()
    {
        Reset();
    }

    Transform m_msgTransform = null;
    Vector3 m_off = Vector3.zero;
    /// <summary>
    /// Sets the layer on the transform and, recursively, on all its descendants.
    /// </summary>
    void ModifyModelLayer(Transform trans, int layer)
    {
        if (trans != null)
        {
            trans.gameObject.layer = layer;
            for (int i = 0; i < trans.childCount; i++)
            {
                ModifyModelLayer(trans.GetChild(i), layer);
            }
        }
    }

    Transform m_effect = null;
    float m_curDispTime = 0;
    bool m_processing = false;
    float m_offEx = 0.0f;

    /// <summary>
    /// Instantiates the effect only once, under Anchor/Offset and on the panel's layer. It then
    /// reactivates the effect and restarts every particle system each time a message becomes
    /// current. If the asset does not load, nothing plays.
    /// </summary>
    void PlayEffect()
    {
        if (m_effect == null)
        {
            UnityEngine.Object asset = Res.ResManager.Instance.LoadAsset(KEffectPrefab);
            if (asset != null)
            {
                Transform parentTran = rootTransform.FindChild("Anchor/Offset");
                m_effect = (UnityEngine.Object.Instantiate(asset) as GameObject).transform;
                m_effect.name = "effect";
                ModifyModelLayer(m_effect, rootGameObject.layer);
                m_effect.parent = parentTran;
                m_effect.localPosition = Vector3.zero;
                m_effect.localScale = Vector3.one;
            }
        }

        if (m_effect != null)
        {
            m_effect.gameObject.SetActive(true);
            var parts = m_effect.GetComponentsInChildren<ParticleSystem>();
            foreach (var part in parts)
            {
                part.Play();
            }
        }
    }

    void OnClickContent(GameObject go)
    {
        Singleton<ChatManager>.Instance.OnClickContent(go);
    }
}
