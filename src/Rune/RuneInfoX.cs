/*
 * Wraps a network RuneInfo as a goods entry, copying its ID, unique ID, bind flag and
 * valid-seconds value; lock always starts false.
 */
using UnityEngine;
using Goods;
using Network.Messages;

namespace Rune
{
    public class RuneInfoX : GoodsInfoBase
    {
        public RuneInfoX() { }

        public RuneInfoX(RuneInfo info) {
            m_id = info.m_runeID;
            m_uid = info.m_runeUID;
            isBind = info.m_isBind;
            isLock = false;
            endTime = info.m_validSecond;
        }
    }
}
