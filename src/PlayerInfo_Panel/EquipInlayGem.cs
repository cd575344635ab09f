using UnityEngine;
using Common;

namespace PlayerInfo_Panel
{
    /// <summary>
    /// The gem page of the equipment screen: the gems set in the selected slot's holes; clicking
    /// a hole opens the gem screen for it. Hole i shows gem position i + 1, as the equipment
    /// cells read them (ItemSet.SetGems).
    /// </summary>
    public class EquipInlayGem : MonoBehaviour
    {
        public const int HoleCount = 4;
        private int m_selectPart;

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
            InlayGemManager.GemInfo[] gems = Singleton<InlayGemManager>.Instance.GetGemInfoList(m_selectPart);
            for (int i = 0; i < HoleCount; ++i)
            {
                Transform hole = transform.Find("Holes/Hole" + i);
                if (hole == null) continue;
                int gemPos = i + 1;
                int gemId = gems != null && gemPos < gems.Length && gems[gemPos] != null ? gems[gemPos].m_info.m_gemID : 0;
                Transform icon = hole.Find("Icon");
                if (icon != null)
                {
                    icon.gameObject.SetActive(gemId != 0);
                    if (gemId != 0) ItemSet.SetItem(icon.gameObject, gemId, 1u, false);
                }
                UIEventListener.Get(hole.gameObject).onClick = delegate { InlayGemUpPanel.Open(m_selectPart, gemPos); };
            }
        }
    }
}
