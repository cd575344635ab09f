/*
 * Skill state that only passes its skill to the base constructor and declares a zero duration
 * field.
 */
using UnityEngine;
using UniScene;
using UniScene.VFX;

namespace PelnoTra
{
    /**
     *女子双骑模型变身
     */
    public class TransformModel : SkillState
    {
        private float m_duration = 0f;
        public TransformModel(Skill skill)
            : base(skill)
        {
        }
    }
}
