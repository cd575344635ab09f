/*
 * Digging state built on the read bar: the command supplies an item uid and the bar shows a
 * localized dig label. Once the bar fills, a request to use one of that item is sent and the
 * entity returns to Idle.
 */
using UniScene;
using PelnoTra;
using UnityEngine;
using Locale;

namespace PelnoTra
{
    public class DigTreasure : ReadBar
    {
        ulong m_uid;
        /// <summary>
        /// Static, so all instances share the label, and each constructor reloads it from
        /// TextManager.
        /// </summary>
        static string DigStr = string.Empty;
        public DigTreasure() : base(EntityState.DigTreasure, EntityState._Begin)
        {
            DigStr = TextManager.GetText_S(TextDef.common_digStr);
        }
        protected override void SetReadBarStr()
        {
            m_readBarStr = DigStr;
        }
        protected override void SetParmas()
        {
            // Reads only the item uid, so the command must start with a ulong.
            using (DataReader dReader = m_cmd.CreateReader())
            {
                m_uid = dReader.Read<ulong>();
            }
        }

        protected override uint CheckTransImp(float _dt)
        {
            // Once reading finishes, one item is used and the state goes to Idle; while still
            // reading it stays in DigTreasure.
            if (m_readTime >= m_maxReadTime)
            {
                Network.Messages.U2GS_UseItem FormRequestUseItem = new Network.Messages.U2GS_UseItem();
                FormRequestUseItem.m_itemUID = m_uid;
                FormRequestUseItem.m_useNum = 1;
                Network.Networker.Instance.SendMessage(FormRequestUseItem);
                return (uint)EntityState.Idle;

            }
            return (uint)EntityState.DigTreasure;
        }

    }
}
