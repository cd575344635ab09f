using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A drop-down list of text options. SetOptions fills it; OnOption (the button's click) opens
/// or closes the option rows; choosing a row (or setting value) selects that index and raises
/// changed with the index and the row object.
/// </summary>
public class PopupList : MonoBehaviour
{
    public enum Expanding
    {
        Down,
        Up,
    }

    public delegate void OnChanged(int index, GameObject option);

    public Expanding expanding = Expanding.Down;
    /// <summary>
    /// Gap in pixels between the button and the first row.
    /// </summary>
    public int offset = 0;
    public List<string> items = new List<string>();
    public event OnChanged changed;

    private int m_value = -1;
    private bool m_isOpen;
    private GameObject m_rowTemplate;
    private readonly List<GameObject> m_rows = new List<GameObject>();

    public bool isOpen
    {
        get { return m_isOpen; }
    }

    /// <summary>
    /// The selected index (-1 for none); setting it selects and raises changed.
    /// </summary>
    public int value
    {
        get { return m_value; }
        set { Select(value, value >= 0 && value < m_rows.Count ? m_rows[value] : null); }
    }

    public string selection
    {
        get { return m_value >= 0 && m_value < items.Count ? items[m_value] : null; }
    }

    /// <summary>
    /// Sets the options; rowTemplate (or a child named "Option") is copied for each row.
    /// </summary>
    public void SetOptions(List<string> options, Expanding direction = Expanding.Down, GameObject rowTemplate = null, int selectIndex = -1, bool silent = false)
    {
        items = options != null ? new List<string>(options) : new List<string>();
        expanding = direction;
        if (rowTemplate != null)
        {
            m_rowTemplate = rowTemplate;
        }
        else if (m_rowTemplate == null)
        {
            Transform t = transform.Find("Option");
            m_rowTemplate = t != null ? t.gameObject : null;
        }
        BuildRows();
        if (selectIndex >= 0 && selectIndex < items.Count)
        {
            if (silent)
            {
                m_value = selectIndex;
            }
            else
            {
                value = selectIndex;
            }
        }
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
        for (int i = 0; i < items.Count; i++)
        {
            GameObject row = m_rowTemplate != null ? NGUITools.AddChild(gameObject, m_rowTemplate) : NGUITools.AddChild(gameObject);
            row.name = "Option" + i;
            float step = 40f;
            row.transform.localPosition = new Vector3(0f, (expanding == Expanding.Down ? -1f : 1f) * (offset + step * (i + 1)), 0f);
            UILabel label = row.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.text = items[i];
            }
            int index = i;
            UIEventListener.Get(row).onClick = delegate (GameObject go)
            {
                Select(index, go);
                Show(false);
            };
            row.SetActive(m_isOpen);
            m_rows.Add(row);
        }
    }

    private void Select(int index, GameObject option)
    {
        if (index < 0 || index >= items.Count)
        {
            return;
        }
        m_value = index;
        if (changed != null)
        {
            changed(index, option);
        }
    }

    /// <summary>
    /// Opens the rows, or closes them when open.
    /// </summary>
    public void OnOption(GameObject go)
    {
        Show(!m_isOpen);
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
