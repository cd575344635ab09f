using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A long list shown with a fixed number of row objects: the rows show the records from
/// firstIndex on, stacked downwards by the heights setItem returns; scrolling moves firstIndex
/// and the same rows are filled again. checkData says whether a record index exists.
/// </summary>
public class ReusingItemScroll
{
    public delegate bool CheckData(int index);
    public delegate int SetItem(int index, Transform node);

    /// <summary>
    /// Number of records in the list.
    /// </summary>
    public int maxDataCount;

    private Transform m_list;
    private GameObject m_clone;
    private UIDragScrollView m_drag;
    private CheckData m_checkData;
    private SetItem m_setItem;
    private readonly List<Transform> m_rows = new List<Transform>();
    private int m_firstIndex;
    private int m_rowHeight;
    private float m_dragged;

    public int firstIndex
    {
        get { return m_firstIndex; }
    }

    public void Init(Transform list, GameObject clone, int rowCount, UIDragScrollView drag, CheckData checkData, SetItem setItem)
    {
        m_list = list;
        m_clone = clone;
        m_drag = drag;
        UIEventListener.Get(m_drag.gameObject).onDrag += OnDrag;
        m_checkData = checkData;
        m_setItem = setItem;
        m_rows.Clear();
        if (m_clone != null)
        {
            m_clone.SetActive(false);
        }
        for (int i = 0; i < rowCount && m_list != null && m_clone != null; i++)
        {
            GameObject row = NGUITools.AddChild(m_list.gameObject, m_clone);
            row.name = "Item" + i;
            m_rows.Add(row.transform);
        }
        ResetData(false);
    }

    /// <summary>
    /// Fills the rows again; keepPosition keeps the first record shown, otherwise the list goes
    /// back to the top.
    /// </summary>
    public void ResetData(bool keepPosition)
    {
        if (!keepPosition)
        {
            m_firstIndex = 0;
        }
        m_firstIndex = Mathf.Clamp(m_firstIndex, 0, Mathf.Max(0, maxDataCount - 1));
        Fill();
    }

    /// <summary>
    /// Shows the records from index first on.
    /// </summary>
    public void ScrollTo(int first)
    {
        m_firstIndex = first;
        ResetData(true);
    }

    /// <summary>
    /// Dragging up (delta.y > 0) moves on one record for every row height dragged.
    /// </summary>
    private void OnDrag(GameObject go, Vector2 delta)
    {
        m_dragged += delta.y;
        int step = m_rowHeight > 0 ? (int) (m_dragged / m_rowHeight) : 0;
        if (step != 0)
        {
            m_dragged -= step * m_rowHeight;
            ScrollTo(Mathf.Clamp(m_firstIndex + step, 0, Mathf.Max(0, maxDataCount - m_rows.Count)));
        }
    }

    private void Fill()
    {
        float y = 0f;
        for (int i = 0; i < m_rows.Count; i++)
        {
            int index = m_firstIndex + i;
            bool has = index < maxDataCount && (m_checkData == null || m_checkData(index));
            Transform row = m_rows[i];
            row.gameObject.SetActive(has);
            if (!has)
            {
                continue;
            }
            row.localPosition = new Vector3(0f, -y, 0f);
            int height = m_setItem != null ? m_setItem(index, row) : 0;
            m_rowHeight = height;
            y += height;
        }
    }
}
