/*
 * Keeps effect renderers attached to an NGUI widget drawing in step with it by setting their
 * material render queue to the widget's draw call queue, or one above it to draw in front.
 * SetUIVFXRenderQueue finds or adds the component on the widget and calls SetVFX, which records
 * the target, adds renderers and applies the queue at once. Update reapplies the queue whenever
 * the draw call's queue changes. Renderers that are gone, disabled or without a material are
 * dropped, and the material instances of destroyed renderers are destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 如果特效要挂到UI上，并且在UI之上
/// 会使用该 类
/// 主要是为特效设置和UI一样的 RenderQueue
/// </summary>
public class UIVFXRenderQueue : MonoBehaviour
{
    public enum UIVFXShowType
    {
        ShowBack = 0,
        /// <summary>
        /// ShowFroe places the effect one queue step above the widget; ShowBack uses the widget's
        /// own queue.
        /// </summary>
        ShowFroe
    }

    /// <summary>
    /// Grows across calls; the Contains check keeps each renderer in the list only once.
    /// </summary>
    List<Renderer> m_renderers = new List<Renderer>();
    /// <summary>
    /// Material instance for each renderer, kept so it can be destroyed once its renderer is gone;
    /// reading Renderer.material gives each renderer its own material copy.
    /// </summary>
    Dictionary<Renderer, Material> m_materials = new Dictionary<Renderer, Material>();
    /// <summary>
    /// The last queue applied, so Update does nothing on frames where the draw call's queue is
    /// unchanged.
    /// </summary>
    int m_lastTargetRenderQueue = 0;

    UIWidget m_targetUI = null;
    UIVFXShowType m_showType = UIVFXShowType.ShowBack;

    public static void SetUIVFXRenderQueue(VFXffect vfx, UIWidget ui, bool showFore = true)
    {
        if (vfx == null || ui == null)
        {
            return;
        }
        UIVFXRenderQueue uivfx = ui.gameObject.GetComponent<UIVFXRenderQueue>();
        if (uivfx == null)
        {
            uivfx = ui.gameObject.AddComponent<UIVFXRenderQueue>();
        }

        // A second effect on the same widget adds its renderers, but the target and show type
        // passed here then apply to all of them.
        uivfx.SetVFX(vfx, ui, showFore ? UIVFXShowType.ShowFroe : UIVFXShowType.ShowBack);
    }

    private void SetVFX(VFXffect vfx, UIWidget ui, UIVFXShowType type = UIVFXShowType.ShowBack)
    {
        m_targetUI = ui;
        m_showType = type;
        if (vfx.m_renderers != null && vfx.m_renderers.Length > 0)
        {
            for (int i = 0; i < vfx.m_renderers.Length; i++)
            {
                if (!m_renderers.Contains(vfx.m_renderers[i]))
                    m_renderers.Add(vfx.m_renderers[i]);
            }
        }

        if (m_targetUI != null && m_targetUI.drawCall != null && m_renderers != null && m_renderers.Count > 0)
        {
            int targetRenderQueue = m_targetUI.drawCall.renderQueue;
            if (m_showType == UIVFXShowType.ShowFroe)
            {
                // Example: a draw call queue of 3000 gives 3001 in front and 3000 behind.
                targetRenderQueue++;
            }
            m_lastTargetRenderQueue = targetRenderQueue;
            if (m_renderers != null)
            {
                // i advances only when a renderer is kept; RemoveAt shifts the next renderer into
                // slot i.
                for (int i = 0; i < m_renderers.Count; )
                {
                    if (m_renderers[i] != null && m_renderers[i].enabled && m_renderers[i].material != null)
                    {
                        m_renderers[i].material.renderQueue = m_lastTargetRenderQueue;
                        m_materials[m_renderers[i]] = m_renderers[i].material;
                        ++i;
                    }
                    else
                    {
                        ReleaseMaterial(m_renderers[i]);
                        m_renderers.RemoveAt(i);
                    }
                }
            }
        }
    }

    void Update()
    {
        if (m_targetUI == null || m_targetUI.drawCall == null || m_renderers == null || m_renderers.Count <= 0)
        {
            return;
        }
        int targetRenderQueue = m_targetUI.drawCall.renderQueue;
        if (m_showType == UIVFXShowType.ShowFroe)
        {
            targetRenderQueue++;
        }

        if (m_lastTargetRenderQueue == targetRenderQueue)
        {
            return;
        }
        m_lastTargetRenderQueue = targetRenderQueue;

        if (m_renderers != null)
        {
            for (int i = 0; i < m_renderers.Count; )
            {
                if (m_renderers[i] != null && m_renderers[i].enabled && m_renderers[i].material != null)
                {
                    m_renderers[i].material.renderQueue = m_lastTargetRenderQueue;
                    m_materials[m_renderers[i]] = m_renderers[i].material;
                    ++i;
                }
                else
                {
                    ReleaseMaterial(m_renderers[i]);
                    m_renderers.RemoveAt(i);
                }
            }
        }
    }

    private void ReleaseMaterial(Renderer r)
    {
        Material mat;
        // Acts only on a renderer that Unity has destroyed but that is still a live C# reference,
        // so it can still key the dictionary; a disabled renderer keeps its entry.
        if (!ReferenceEquals(r, null) && r == null && m_materials.TryGetValue(r, out mat))
        {
            m_materials.Remove(r);
            if (mat != null)
                Destroy(mat);
        }
    }

    void OnDestroy()
    {
        if (m_targetUI != null)
        {
            m_targetUI = null;
        }

        // Destroys only the materials whose renderer is already gone; materials of live renderers
        // stay with those renderers.
        foreach (KeyValuePair<Renderer, Material> pair in m_materials)
        {
            if (pair.Key == null && pair.Value != null)
                Destroy(pair.Value);
        }
        m_materials.Clear();

        if (m_renderers != null)
        {
            m_renderers.Clear();
        }
    }
}
