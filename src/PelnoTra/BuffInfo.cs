/*
 * Plain data for one buff as received; the static instance is reused when filling a buff list.
 */
using UnityEngine;

namespace PelnoTra
{
    public class BuffInfo
    {
        public ulong       m_uid;
        public int         m_id;
        public uint        m_skillID;
        public uint        m_level;
        public int         m_remainTime;
        public uint        m_serial;

		static public BuffInfo commonInstance = new BuffInfo();
	}
}
