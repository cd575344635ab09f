/*
 * Builds a row for each PopupData entry under this object and toggles them open or closed
 * together. Clicking a row closes the list and reports the entry through onSelectedDelegate. Rows
 * are rebuilt whenever items is assigned, and the open state carries over to new rows.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A drop-down list whose options carry data. Assigning items builds the rows (a copy of the
/// child "Option" per entry); clicking the object opens or closes them; clicking a row calls
/// onSelectedDelegate with the entry and its index.
/// </summary>
public class PopupListEx : MonoBehaviour
{
    /// <summary>
    /// One option: its text and the values it stands for.
    /// </summary>
    public class PopupData
    {
        public string _name;
        public object[] _data;

        /// <summary>
        /// A null name becomes empty, and passing an explicit null for data gives an empty array.
        /// </summary>
        public PopupData(string name, params object[] data)
        {
            _name = name ?? string.Empty;
            _data = data ?? new object[0];
        }
    }

    public delegate void OnSelected(PopupData data, int index);

    public OnSelected onSelectedDelegate;

    private List<PopupData> m_items = new List<PopupData>();
    private readonly List<GameObject> m_rows = new List<GameObject>();
    private bool m_isOpen;
    private int m_selected = -1;

    public List<PopupData> items
    {
        get { return m_items; }
        set
        {
            // The assigned list itself is kept, not copied, so later edits to it show only after
            // items is assigned again.
            m_items = value ?? new List<PopupData>();
            BuildRows();
        }
    }

    public int selectedIndex
    {
        get { return m_selected; }
    }

    void Start()
    {
        UIEventListener.Get(gameObject).onClick = delegate (GameObject go) { Show(!m_isOpen); };
    }

    private void BuildRows()
    {
        for (int i = 0; i < m_rows.Count; i++)
        {
            if (m_rows[i] != null)
            {
                Destroy(m_rows[i]);
            }
        }
        m_rows.Clear();
        // Transform.Find also finds an inactive child, so the template still works after it is
        // hidden below.
        Transform template = transform.Find("Option");
        for (int i = 0; i < m_items.Count; i++)
        {
            GameObject row = template != null ? NGUITools.AddChild(gameObject, template.gameObject) : NGUITools.AddChild(gameObject);
            row.name = "Option" + i;
            // Rows stack downward 40 pixels apart: row 0 sits at -40 and row 2 at -120.
            row.transform.localPosition = new Vector3(0f, -40f * (i + 1), 0f);
            UILabel label = row.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.text = m_items[i]._name;
            }
            // A separate copy per iteration, so each row's click reports its own index.
            int index = i;
            UIEventListener.Get(row).onClick = delegate (GameObject go) { Select(index); };
            row.SetActive(m_isOpen);
            m_rows.Add(row);
        }
        if (template != null)
        {
            template.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// An out-of-range index is ignored. The list closes before the delegate runs, so the delegate
    /// can reopen it.
    /// </summary>
    public void Select(int index)
    {
        if (index < 0 || index >= m_items.Count)
        {
            return;
        }
        m_selected = index;
        Show(false);
        if (onSelectedDelegate != null)
        {
            onSelectedDelegate(m_items[index], index);
        }
    }

    public void Show(bool open)
    {
        m_isOpen = open;
        for (int i = 0; i < m_rows.Count; i++)
        {
            if (m_rows[i] != null)
            {
                m_rows[i].SetActive(open);
            }
        }
    }
}
