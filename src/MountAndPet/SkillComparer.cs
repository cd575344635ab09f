using System;
using System.Collections.Generic;
using Network.Messages;

namespace MountAndPet
{
    /// <summary>
    /// Orders a pet's skills for the skill page: by slot index (the talent skill, index 0,
    /// first), then by skill id.
    /// </summary>
    public class SkillComparer : IComparer<PetSkillBaseInfo>
    {
        public int Compare(PetSkillBaseInfo x, PetSkillBaseInfo y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            int c = x.m_petSkillIndex.CompareTo(y.m_petSkillIndex);
            return c != 0 ? c : x.m_petSkillId.CompareTo(y.m_petSkillId);
        }
    }
}
