using UnityEngine;

/// <summary>
/// The cooldown cover of an item cell: a filled sprite that empties over the cooldown of the
/// item's cooldown group (setup "itemcd_&lt;group&gt;", seconds; 1 second when not set), then hides.
/// </summary>
public class ItemCD : MonoBehaviour
{
    private UISprite m_sprite;
    private float m_start;
    private float m_duration;

    public void SetCD(ushort cdGroup)
    {
        m_duration = Goods.GoodsValue.GetFloat("itemcd_" + cdGroup, 1f);
        m_start = Time.time;
        if (m_sprite == null) m_sprite = GetComponent<UISprite>();
        gameObject.SetActive(true);
    }

    private void Update()
    {
        float t = m_duration <= 0f ? 1f : (Time.time - m_start) / m_duration;
        if (m_sprite != null) m_sprite.fillAmount = Mathf.Clamp01(1f - t);
        if (t >= 1f) gameObject.SetActive(false);
    }
}
