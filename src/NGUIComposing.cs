using UnityEngine;

/// <summary>
/// Stacks the visible child widgets of a HUD object upwards (name, title, bars) and records the
/// top of the stack, where effects are placed.
/// </summary>
public class NGUIComposing : MonoBehaviour
{
    /// <summary>
    /// Gap between stacked children.
    /// </summary>
    public float spacing = 2f;

    private Vector3 m_top = Vector3.zero;

    /// <summary>
    /// Local position just above the last stacked child.
    /// </summary>
    public Vector3 Top
    {
        get { return m_top; }
    }

    /// <summary>
    /// Lays the active children out from the bottom up, in sibling order.
    /// </summary>
    public void Composing()
    {
        float y = 0f;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            UIWidget widget = child.GetComponent<UIWidget>();
            float height = widget != null ? widget.height : 0f;
            Vector3 pos = child.localPosition;
            child.localPosition = new Vector3(pos.x, y + height / 2f, pos.z);
            y += height + spacing;
        }
        m_top = new Vector3(0f, y, 0f);
    }
}
