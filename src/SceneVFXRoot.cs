/*
 * Keeps a serialized table that maps each particle system to the lowest LOD at which it shows and
 * to its authored particle cap. SetLOD walks that table, turns each system on or off for the given
 * level, and scales the caps of the enabled systems by the density factor. Setting particleDensity
 * reruns SetLOD at the stored level.
 */
using UnityEngine;
using System;

/// <summary>
/// 场景效果的粒子系统属性和LOD参数集
/// </summary>
public class SceneVFXRoot : MonoBehaviour {

    [Serializable]
    public struct OriPSInfo
    {
        public int psIndex;
        public int lod;
        public int maxParticle;
        public OriPSInfo(int _psIndex, int _lod, int _maxParticle)
        {
            psIndex = _psIndex;
            lod = _lod;
            maxParticle = _maxParticle;
        }
    }

    public const int GlobalMaxParticles = 100;
    public const int GlobalMinParticles = 1;
    /// <summary>
    /// Each entry's psIndex is an index into m_particleSystems, so the two arrays must be kept in
    /// step.
    /// </summary>
    public OriPSInfo[] m_particleSystemsInfo; // originalParticleSystemInfo
    public ParticleSystem[] m_particleSystems;
    [HideInInspector]
    [SerializeField]
    int m_maxParticle;
    [SerializeField]
    [HideInInspector]
    int m_materialNum;

    int m_curMaxParticle;
    float m_particleDensity = 1.0f;
    /// <summary>
    /// This is the level applied when particleDensity changes before any SetLOD call.
    /// </summary>
    int m_curLod = 2;

    /// <summary>
    /// 控制粒子特效系数
    /// </summary>
    public float particleDensity {
        get { return m_particleDensity; }
        set
        {
            // Density is held in 0..1, and setting the same value again skips the refresh.
            float newDensity = Mathf.Clamp01(value);
            if (newDensity != m_particleDensity)
            {
                m_particleDensity = newDensity;
                SetLOD(m_curLod);
            }
        }
    }

    public int maxParticle { get { return m_maxParticle; } }
    public int materialNum { get { return m_materialNum; } }
    public int curMaxParticle { get { return m_curMaxParticle; } }
    public int curLod { get { return m_curLod; } }

    /// <summary>
    /// Scales a cap by density and keeps the result in 1..maxParticles. For example, density 0.5
    /// with 30 gives 15, while 0.01 with 30 truncates to 0 and is raised to 1. Caps of 1 or less
    /// come back unchanged.
    /// </summary>
    public int FixMaxParticle(float density, int maxParticles, Transform trans)
    {
        if (maxParticles > 1)
        {
            int fixMax = Mathf.Clamp((int)(density * maxParticles), GlobalMinParticles, maxParticles);
            return fixMax;
        }
        return maxParticles;
    }

    /// <summary>
    /// level
    /// </summary>
    /// <param name="lod"></param>
    public bool SetLOD(int lod)
    {
        bool setB = false;
        m_curLod = lod;
        //设置特效的量
        m_curMaxParticle = 0;
        if (m_particleSystemsInfo != null)
        {
            foreach (OriPSInfo psInfo in m_particleSystemsInfo)
            {
                ParticleSystem ps = m_particleSystems[psInfo.psIndex];
                if (ps != null)
                {
                    // A system shows when the requested level is at or above its entry's lod. For
                    // example, level 2 shows entries with lod 0, 1 and 2 and hides those with 3.
                    if (lod >= psInfo.lod)
                    {
                        ps.gameObject.SetActive(true);
                        ps.maxParticles = FixMaxParticle(m_particleDensity, psInfo.maxParticle, ps.transform);
                        m_curMaxParticle += ps.maxParticles;
                    }
                    else
                    {
                        ps.gameObject.SetActive(false);
                    }
                }
            }
        }
        return setB;
    }
}
