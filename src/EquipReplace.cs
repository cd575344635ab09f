using UnityEngine;
using Goods;

/// <summary>
/// The property-replace page of the improve screen: the piece being worked on and its property
/// lines, redrawn whenever the piece changes.
/// </summary>
public class EquipReplace : MonoBehaviour
{
    private EquipInfo m_equip;

    /// <summary>The piece changed (null when it left the slot).</summary>
    public void UpDateEquipInfo(EquipInfo equip)
    {
        if (equip != null && m_equip != null && equip.m_uid != m_equip.m_uid)
        {
            return;
        }
        m_equip = equip;
        Transform icon = transform.Find("Equip");
        if (icon != null && equip != null)
        {
            ItemSet.SetEquip(icon.gameObject, equip);
        }
        Transform lines = transform.Find("Lines");
        if (lines == null)
        {
            return;
        }
        for (int i = 0; i < lines.childCount; ++i)
        {
            Transform row = lines.GetChild(i);
            bool has = equip != null && equip.info != null && i < equip.info.Count;
            row.gameObject.SetActive(has);
            UILabel label = row.GetComponent<UILabel>();
            if (has && label != null)
            {
                label.text = equip.info[i].m_propValue.ToString();
            }
        }
    }
}
