/*
 * Shows the random property lines of the piece worn in the selected slot, each with the value
 * range washing can give it for that piece's level, quality and property. Setting selectPart or
 * starting the component calls Refresh, which fills up to six rows and hides the rest. Property
 * lines, wash ranges and property names come from the backpack, wash manager and config tables.
 */
using UnityEngine;
using Common;
using Goods;

namespace PlayerInfo_Panel
{
    /// <summary>
    /// The wash (smelt) page of the equipment screen: the random property lines of the piece worn
    /// in the selected slot, each with the range washing can give it.
    /// </summary>
    public class EquipSmelt : MonoBehaviour
    {
        public const int LineCount = 6;
        private int m_selectPart;

        /// <summary>
        /// Setting this redraws at once, and Start draws again, so a slot set before Start still
        /// shows.
        /// </summary>
        public int selectPart
        {
            get { return m_selectPart; }
            set
            {
                m_selectPart = value;
                Refresh();
            }
        }

        private void Start()
        {
            Refresh();
        }

        private void Refresh()
        {
            // The slot number is cast to the equipment type. When the slot is empty or holds
            // something other than EquipInfo, equip is null and every row is hidden.
            EquipInfo equip = Singleton<BackpackInfoManager>.Instance.GetEquipInfoByType((EquipmentDefine.EquipmentType)m_selectPart) as EquipInfo;
            Database.Cfgequipment cfg = equip == null ? null : Database.Cfgequipment.Get((int)equip.m_id);
            // Counts rows used, including rows whose object is missing, so Line k always holds the
            // k-th shown property.
            int line = 0;
            if (equip != null && equip.info != null)
            {
                foreach (Info info in equip.info)
                {
                    if (line >= LineCount) break;
                    // Base attributes and the equipment skill take no row and do not advance line.
                    if (info.m_propType == (byte)EquipmentDefine.EquipAttribute.BaseAttribute || info.m_propType == (byte)EquipmentDefine.EquipAttribute.EquipSkill) continue;
                    Transform row = transform.Find("Lines/Line" + line);
                    line++;
                    if (row == null) continue;
                    row.gameObject.SetActive(true);
                    Database.CfgequipWash wash = cfg == null ? null : Singleton<EquipSmeltManager>.Instance.GetEquipPropInfo(cfg.EquipLevel, equip.m_quality, info.m_propKey);
                    UILabel label = row.GetComponent<UILabel>();
                    if (label != null)
                    {
                        Database.CfgbattlePropInfo prop = Database.CfgbattlePropInfo.Get(info.m_propKey);
                        // For example, value 35 with a wash range of 20 to 50 gives "35 (20-50)",
                        // prefixed with the property's desc when the config has it.
                        string value = wash == null ? info.m_propValue.ToString() : string.Format("{0} ({1}-{2})", info.m_propValue, wash.valueDown, wash.valueUp);
                        label.text = prop == null ? value : prop.desc + " " + value;
                    }
                }
            }
            // Rows past the last property are hidden; with three properties, Line3 to Line5 are
            // turned off.
            for (; line < LineCount; ++line)
            {
                Transform row = transform.Find("Lines/Line" + line);
                if (row != null) row.gameObject.SetActive(false);
            }
        }
    }
}
