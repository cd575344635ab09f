/*
 * Shows click markers at touched positions through a ring of five effect slots. Play unloads the
 * effect the current slot held before playing a new one, so at most five markers exist; StopAll
 * unloads every slot and restarts at slot 0.
 */
using UnityEngine;

namespace PelnoTra.VFX
{
    public static class MoveTouch
    {
        const string VFX_TOUCH_YES = "other/vfx_26_2";
        const string VFX_TOUCH_NO = "other/vfx_26_2";
        const uint MAX_COUNT = 5;
        static uint[] m_clickEffectIds;
        static uint m_curIndex=0;

        static MoveTouch()
        {
            m_clickEffectIds = new uint[MAX_COUNT];
        }

        public static void Play(Vector3 pos, bool yes = true, Quaternion? rot = null)
        {
            UniScene.VFXManager.Instance.Unload(m_clickEffectIds[m_curIndex]);

            m_clickEffectIds[m_curIndex] = UniScene.VFXManager.Instance.PlayAt(yes ? VFX_TOUCH_YES : VFX_TOUCH_NO, pos, UniScene.LayerUtils.SceneObject);

            // Wraps after slot 4, so the sixth click reuses slot 0 and replaces the first marker.
            ++m_curIndex;
            if (m_curIndex == MAX_COUNT)
            {
                m_curIndex = 0;
            }
        }

        public static void StopAll()
        {
            m_curIndex = 0;
            for (uint i = 0; i < MAX_COUNT; ++i)
            {
                UniScene.VFXManager.Instance.Unload(m_clickEffectIds[i]);
            }
        }

    }
}
