/*
 * Plays a direction ring effect through a BindVFXContainer on the container's owner, plus two
 * range marker objects parented under a given transform. Load unloads first, so only one ring
 * plays at a time; Unload stops the ring and destroys the range markers when a ring was playing.
 */
using System;
using UnityEngine;

using GameLogic;
using UniScene;
using UniScene.VFX;
using Locale;
using Common;

namespace PelnoTra.VFX
{
    public class DirectionMarkVFX
    {
        protected BindVFXContainer m_player = null;
        protected uint m_vfxId = 0;
        private GameObject m_bigRangeVfx;
        private GameObject m_smallRangeVfx;
        private Transform m_tran;

        public DirectionMarkVFX(Transform tran)
        {
            m_tran = tran;
        }

        /// <summary>
        /// Scale is the radius clamped to 0.8..1.2 and multiplied by 1.25, giving 1.0 to 1.5:
        /// radius 2 gives 1.5 and radius 0.5 gives 1.0. Without an owner the scale is 1.
        /// </summary>
        public static float GetAlliedRingScale(Transform owner, float radius)
        {
            if (null == owner)
            {
                return 1f;
            }            
            float scale = Mathf.Clamp(radius, 0.8f, 1.2f) * 1.25f;
            return scale;
        }

        public void Load(BindVFXContainer player, float radius=1f)
        {
            Unload();

            m_player = player;

            float scale = GetAlliedRingScale(m_player.owner, radius);

            // Unload treats an id of 0 as nothing playing.
            m_vfxId = m_player.Play("other/vfx_26_2", true, m_player.owner, null, LayerUtils.SceneObject, 1f, scale);
        }

        public void Unload()
        {
            if (m_vfxId != 0)
            {
                m_player.Stop(m_vfxId);
                m_vfxId = 0;

                if (m_bigRangeVfx != null)
                { 
                    GameObject.Destroy(m_bigRangeVfx);
                }

                if (m_smallRangeVfx != null)
                {
                    GameObject.Destroy(m_smallRangeVfx);
                }
            }


            m_player = null;
        }


        /// <summary>
        /// Makes two copies of the same prefab, each only if it is missing, centred on m_tran with
        /// zero height: the large one is scaled 6 on X and Z, the small one 1.5.
        /// </summary>
        void AddRangeTran()
        {
            if (m_bigRangeVfx == null)
            {
                GameObject prefab = Resources.Load("VFX/other/vfx_26_20") as GameObject;
                if (prefab != null)
                {
                    m_bigRangeVfx = UnityEngine.Object.Instantiate(prefab) as GameObject;
                    m_bigRangeVfx.transform.parent = m_tran;

                    m_bigRangeVfx.transform.localScale = new Vector3(6, 0f, 6);
                    m_bigRangeVfx.transform.localPosition = Vector3.zero;
                }

            }
            if (m_smallRangeVfx == null)
            {
                GameObject prefab = Resources.Load("VFX/other/vfx_26_20") as GameObject;
                if (prefab != null)
                {
                    m_smallRangeVfx = UnityEngine.Object.Instantiate(prefab) as GameObject;
                    m_smallRangeVfx.transform.parent = m_tran;

                    m_smallRangeVfx.transform.localScale = new Vector3(1.5f, 0f, 1.5f);
                    m_smallRangeVfx.transform.localPosition = Vector3.zero;
                }
            }
        }

    }
}
