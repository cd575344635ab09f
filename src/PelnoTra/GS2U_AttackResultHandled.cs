using System.Collections.Generic;
using Network.Messages;

namespace PelnoTra
{
    /// <summary>
    /// A GS2U_AttackResult as the client has applied it: who hit whom (by life index, so a
    /// result is not played on an entity that died and came back), the HP percent and HP changes
    /// worked out against the values held before the hit, and the damage actually shown. It is
    /// cached per frame with the other messages of its attacker, under the id of the result.
    /// </summary>
    public class GS2U_AttackResultHandled : BaseMessage
    {
        public int m_userLifeIndex;
        public int m_targetLifeIndex;
        public ulong m_targetCode;
        public ulong m_userCode;
        public int m_skillId;

        /// <summary>
        /// Damage entries as the server sent them (negative for HP lost).
        /// </summary>
        public List<int> m_damageHp;

        /// <summary>
        /// Damage entries as shown, corrected against the target's HP before the hit.
        /// </summary>
        public List<int> m_realDamageHp;

        /// <summary>
        /// Change of the target's and the attacker's HP percent.
        /// </summary>
        public float m_bhp_disPer;
        public int m_ahp_disPer;

        /// <summary>
        /// Net HP change of the attacker (gain minus loss), after correction.
        /// </summary>
        public int m_attackHpChange;

        public GS2U_AttackResultHandled(int userLifeIndex, int targetLifeIndex, GS2U_AttackResult msg)
        {
            m_userLifeIndex = userLifeIndex;
            m_targetLifeIndex = targetLifeIndex;
            if (msg != null)
            {
                m_targetCode = msg.m_targetCode;
                m_userCode = msg.m_userCode;
                m_skillId = msg.m_skillId;
                m_damageHp = msg.m_damageHp;
            }
            m_realDamageHp = new List<int>();
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_AttackResult;
        }
    }

    /// <summary>
    /// A handled attack result waiting for its skill to play it: result, and how many of its
    /// hits have been played so far (excuted).
    /// </summary>
    public class GS2U_AttackResultEx
    {
        public int excuted;
        public GS2U_AttackResultHandled result;

        public GS2U_AttackResultEx(GS2U_AttackResultHandled result)
        {
            this.result = result;
            excuted = 0;
        }
    }
}
