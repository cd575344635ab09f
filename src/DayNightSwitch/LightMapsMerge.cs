/*
 * Blends pairs of lightmaps over MaxChangeTime seconds by rendering each pair through a merge
 * material into a render texture, which the scene's lighting reads as an external texture.
 * m_lightMaps holds the from maps in its first half and the to maps in its second half.
 * BeginChange sets up the render textures, materials and external textures, then starts
 * ChangeLightMaps. On each step ChangeLightMaps sets the blend factor, blits, and reassigns
 * LightmapSettings.lightmaps. When blending ends, EndMerge is called or a map change arrives, the
 * second-half maps are assigned and the component destroys itself, so OnDestroy frees its
 * resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DayNightSwitch
{
    public class LightMapsMerge : MonoBehaviour
    {
        /// <summary>
        /// Values double as keys into m_settingDict; Low and Normal skip blending altogether in
        /// BeginChange.
        /// </summary>
        public enum PerformanceSetting
        {
            Low = 1,    // 低配才用这么小的 lightMap,其他的都不采用这个.
            Normal = 2,
            High = 3    // 直接建议高配.
        }

        /// <summary>
        /// Only used as LightMapCount - 1, so BeginChange needs at least 2 lightmaps, which is one
        /// from/to pair.
        /// </summary>
        private const int LightMapCount = 3;
        
        /// <summary>
        /// Length of a blend in seconds; also the divisor that turns elapsed time into the 0 to 1
        /// blend input.
        /// </summary>
        public const float MaxChangeTime = 3.0f;
        
        /// <summary>
        /// One render texture per pair, holding the current blended result.
        /// </summary>
        private RenderTexture[] m_rt;

        /// <summary>
        /// With 4 entries, index 0 blends into index 2 and index 1 blends into index 3.
        /// </summary>
        public List<Texture2D> m_lightMaps;
        
        private Shader m_renderShader;

        /// <summary>
        /// One material per pair, with _FromTex and _ToTex bound in BeginChange and _LerpPra set on
        /// each step.
        /// </summary>
        private Material[] m_mats;

        /// <summary>
        /// These wrap the native pointers of m_rt, so the assigned lightmaps show what the blits
        /// write.
        /// </summary>
        private Texture2D[] m_textures;

        /// <summary>
        /// Render texture width and height per setting; Initialize returns for Low and Normal, so
        /// only the High entry is looked up.
        /// </summary>
        private static Dictionary<int, int[]> m_settingDict = new Dictionary<int, int[]>
        {
            {(int) PerformanceSetting.High, new[] {512, 512}},
            {(int) PerformanceSetting.Normal, new[] {256, 256}},
            {(int) PerformanceSetting.Low, new[] {128, 128}},
        };

        private void Awake()
        {
            // Lets a map change end the blend early; the handler is removed in OnDestroy.
            Game.Sig.scene.slot_ChangeMap += OnChangeMap;
        }

        private void OnDestroy()
        {
            Game.Sig.scene.slot_ChangeMap -= OnChangeMap;
            
            // iMaxLen is the longest of the three arrays, so one loop covers all of them while
            // each array is bounds-checked on its own.
            int iMaxLen = 0;
            if (null != m_rt)
            {
                iMaxLen = Math.Max(iMaxLen, m_rt.Length);
            }

            if (null != m_mats)
            {
                iMaxLen = Math.Max(iMaxLen, m_mats.Length);
            }

            if (null != m_textures)
            {
                iMaxLen = Math.Max(iMaxLen, m_textures.Length);
            }

            for (var i = 0; i < iMaxLen; i++)
            {
                // A render texture that is currently active is left unreleased.
                if (null != m_rt && m_rt.Length > i && null != m_rt[i] && RenderTexture.active != m_rt[i])
                {
                    m_rt[i].Release();
                    Destroy(m_rt[i]);
                    m_rt[i] = null;
                }
                
                if (null != m_mats && m_mats.Length > i)
                {
                    var mat = m_mats[i];
                    // The slot is cleared before destroying, so no array keeps a destroyed object.
                    m_mats[i] = null;
                    if (null != mat)
                    {
                        Destroy(mat);
                    }
                }

                if (null != m_textures && m_textures.Length > i)
                {
                    var tex = m_textures[i];
                    m_textures[i] = null;
                    if (null != tex)
                    {
                        Destroy(tex);
                    }
                }
            }

            if (null != m_lightMaps)
            {
                m_lightMaps.Clear();
            }
            
            GCUtils.RunUnloadAssets();
        }

        /// <summary>
        /// Creates resources only while their arrays are still null, so later calls reuse them.
        /// </summary>
        private void Initialize(PerformanceSetting setting)
        {
            if (setting == PerformanceSetting.Low || setting == PerformanceSetting.Normal ||
                Singleton<DayNightManager>.Instance.IsChangeMap)
            {
                return;
            }

            // Number of pairs; for 4 lightmaps, 2.
            var count = m_lightMaps.Count >> 1;
            if (null == m_rt && null != m_lightMaps)
            {
                m_rt = new RenderTexture[count];
                int[] rtSize = null;
                // When no size is found, rtSize stays null and the 512x512 fallback below is used.
                m_settingDict.TryGetValue((int) setting, out rtSize);
                for (var i = 0; i < m_rt.Length; i++)
                {
                    if (null != rtSize && rtSize.Length > 1)
                    {
                        m_rt[i] = new RenderTexture(rtSize[0], rtSize[1], 0, RenderTextureFormat.ARGB32);
                    }
                    else
                    {
                        // 3高配 2中配 1底配.
                        m_rt[i] = new RenderTexture(512, 512, 0, RenderTextureFormat.ARGB32);
                    }

                    m_rt[i].filterMode = FilterMode.Point;
                    m_rt[i].wrapMode = TextureWrapMode.Clamp;
                    m_rt[i].Create();
                }
            }

            // If the shader is not found, m_mats stays null; BeginChange then skips binding, and
            // the coroutine only waits out the time before setting the final maps.
            m_renderShader = Shader.Find("Ares/lightmapped/LightMapMerge");
            if (null == m_mats && null != m_lightMaps && null != m_renderShader)
            {
                m_mats = new Material[count];
                for (var i = 0; i < m_mats.Length; i++)
                {
                    m_mats[i] = new Material(m_renderShader);
                }
            }
        }

        public void BeginChange(PerformanceSetting setting = PerformanceSetting.High)
        {
            if (setting == PerformanceSetting.Low || setting == PerformanceSetting.Normal ||
                Singleton<DayNightManager>.Instance.IsChangeMap)
            {
                // No blending here: the to maps are applied at once and the component is removed.
                SetToRealLightMap(m_lightMaps);
                Destroy(this);
                return;
            }

            Initialize(setting);

            var count = m_lightMaps.Count >> 1;
            
            if (null != m_lightMaps && null != m_mats && m_lightMaps.Count >= LightMapCount - 1)
            {
                // An odd count cannot be split into pairs; this returns without starting the
                // coroutine or destroying the component.
                if (m_lightMaps.Count % 2 != 0)
                {
                    return;
                }

                for (var i = 0; i < count; i++)
                {
                    if (m_mats.Length > i && m_lightMaps.Count > i + count)
                    {
                        m_mats[i].SetTexture("_FromTex", m_lightMaps[i]);
                        m_mats[i].SetTexture("_ToTex", m_lightMaps[i + count]);
                    }
                }

                // 直接改变原来的
                m_textures = new Texture2D[count];
                for (var i = 0; i < m_textures.Length; i++)
                {
                    if (i >= m_lightMaps.Count || i >= m_rt.Length) break;

                    // Uses the from map's width and height, while the pixels come from the render
                    // texture's native pointer.
                    m_textures[i] = Texture2D.CreateExternalTexture(m_lightMaps[i].width, m_lightMaps[i].height,
                        TextureFormat.ARGB32, false, false, m_rt[i].GetNativeTexturePtr());
                }
            }

            // For High this steps every 0.05 s, about 60 updates over the 3 s blend.
            var interval = (setting == PerformanceSetting.High ? 0.05f : 0.1f);
            StartCoroutine(ChangeLightMaps(false, interval));
        }

        private IEnumerator ChangeLightMaps(bool changeByFrame, float interval = 0.1f)
        {
            try
            {
                if (null != m_lightMaps)
                {
                    float lerpPra = 0;

                    // One lightmap entry per pair, refilled and reassigned on each step.
                    var newLightData = new LightmapData[m_lightMaps.Count / 2];

                    var startTime = Time.time;
    
                    var endTime = startTime + MaxChangeTime;

                    var elapsedTime = 0.0f;

                    while (Time.time <= endTime)
                    {
                        // A map change stops blending at once; the finally block then leaves the
                        // maps to OnChangeMap.
                        if (Singleton<DayNightManager>.Instance.IsChangeMap)
                        {
                            break;
                        }

                        elapsedTime = (Time.time - startTime);
                        // The clamp keeps the easing input within 0 to 1 even when the last step
                        // lands slightly past endTime.
                        lerpPra = EasyMath.easeOutCubic(0.0f, 1.0f, Mathf.Clamp01((elapsedTime) / MaxChangeTime));

                        if (null != m_mats && null != newLightData && newLightData.Length > 0 && null != m_textures &&
                            null != m_rt)
                        {
                            for (var i = 0;
                                i < newLightData.Length && i < m_mats.Length && i < m_textures.Length && i < m_rt.Length;
                                i++)
                            {
                                m_mats[i].SetFloat("_LerpPra", lerpPra);
                                newLightData[i] = new LightmapData();
                                newLightData[i].lightmapLight = m_textures[i];
                                // Writes the blend into m_rt[i], which m_textures[i] exposes to
                                // the lighting.
                                GraphicsUtils.Blit(m_rt[i], m_mats[i]);
                            }

                            LightmapSettings.lightmaps = newLightData;
                        }

                        if (changeByFrame)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                        else
                        {
                            yield return new WaitForSeconds(interval);
                        }
                    }
                }
            }
            finally
            {
                // The finally block runs on normal completion, on break, and when the coroutine is
                // disposed, not when it is stopped. The final maps are skipped during a map change,
                // because OnChangeMap sets them itself.
                if (!Singleton<DayNightManager>.Instance.IsChangeMap)
                {
                    SetToRealLightMap(m_lightMaps);
                }

                // Destroying the component runs OnDestroy, which frees the render textures,
                // materials and external textures.
                Destroy(this);
            }
        }

        /// <summary>
        /// Assigns the second half of the list as the scene lightmaps. For 4 maps, count is 2 and
        /// the entries use indices 2 and 3. An empty list assigns an empty array, and for 3 maps
        /// the single entry uses index 1.
        /// </summary>
        public static void SetToRealLightMap(List<Texture2D> lightMaps)
        {
            if (null != lightMaps)
            {
                var count = lightMaps.Count >> 1;
                var newLightData = new LightmapData[count];
                for (var i = 0; i < newLightData.Length && null != lightMaps && i + count < lightMaps.Count; i++)
                {
                    newLightData[i] = new LightmapData();
                    newLightData[i].lightmapLight = lightMaps[Math.Min(i + count, lightMaps.Count - 1)];
                }

                LightmapSettings.lightmaps = newLightData;
            }
        }

        private void OnChangeMap(Database.Cfgmapsetting map)
        {
            // Stopping the coroutine does not run its finally block, so the final maps are set
            // and the component destroyed here.
            StopAllCoroutines();
            SetToRealLightMap(m_lightMaps);
            Destroy(this);
        }

        /// <summary>
        /// Cuts the blend short and jumps straight to the final maps.
        /// </summary>
        public void EndMerge()
        {
            StopAllCoroutines();
            SetToRealLightMap(m_lightMaps);
            Destroy(this);
        }
    }
}
