using System.Collections.Generic;
using Common;
using UnityEngine;

/// <summary>
/// The scrolling announcement line at the top of the screen. Each message scrolls across the
/// given number of times at speed pixels per second; messages wait in a queue (addInHead puts
/// one first). The screen closes when the queue is empty.
/// </summary>
public class MarqueePanel : UIScene
{
    public const float DefaultWidth = 800f;

    private class Item
    {
        public string text;
        public int times;
        public float speed;
    }

    private readonly List<Item> m_queue = new List<Item>();
    private Item m_current;
    private float m_x;
    private UILabel m_label;

    /// <summary>
    /// The message scrolling now, or null.
    /// </summary>
    public string currentText
    {
        get { return m_current != null ? m_current.text : null; }
    }

    public int queuedCount
    {
        get { return m_queue.Count; }
    }

    public void SetInfo(string str, int times = 1, bool addInHead = false, float speed = 100f)
    {
        if (string.IsNullOrEmpty(str) || times <= 0)
        {
            return;
        }
        Item item = new Item();
        item.text = str;
        item.times = times;
        item.speed = speed > 0f ? speed : 100f;
        if (addInHead)
        {
            m_queue.Insert(0, item);
        }
        else
        {
            m_queue.Add(item);
        }
        if (m_current == null)
        {
            Next();
        }
    }

    protected override void OnUIResLoaded()
    {
        m_label = GetChildComponent<UILabel>("Anchor/Clip/Label");
        Apply();
    }

    private void Next()
    {
        if (m_queue.Count == 0)
        {
            m_current = null;
            UIManager.Instance.CloseScene(this);
            return;
        }
        m_current = m_queue[0];
        m_queue.RemoveAt(0);
        m_x = DefaultWidth / 2f;
        Apply();
    }

    public override void OnUpdate()
    {
        if (m_current == null)
        {
            return;
        }
        m_x -= m_current.speed * Time.deltaTime;
        float textWidth = m_label != null ? m_label.width : 0f;
        if (m_x < -DefaultWidth / 2f - textWidth)
        {
            m_current.times--;
            if (m_current.times > 0)
            {
                m_x = DefaultWidth / 2f;
            }
            else
            {
                Next();
                return;
            }
        }
        Apply();
    }

    private void Apply()
    {
        if (m_label == null)
        {
            return;
        }
        m_label.text = m_current != null ? m_current.text : string.Empty;
        Vector3 pos = m_label.transform.localPosition;
        m_label.transform.localPosition = new Vector3(m_x, pos.y, pos.z);
    }
}
